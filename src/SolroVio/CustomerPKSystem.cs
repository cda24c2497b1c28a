/*
 * Runs one boss PK encounter as a state machine fed by observer events and Update. StartBossPK
 * stores the boss id, the BossTalkBefore event plays the pre-game talk and opens the option UI,
 * and one of three selection events creates a mini-game that Update ticks until it ends. The
 * result goes to save data and to the reward text. The post-game talk then runs, followed by a
 * reward screen that waits for a click, or for an apology by an immediate end. EndPKSystem grants
 * the reward and returns the state to Null.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SolroVio
{
    public class CustomerPKSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// Update only acts in PKing, PKEndDelay and Reward; the other states mark phases that wait
        /// on talk callbacks or UI events.
        /// </summary>
        public enum PKState
        {
            Null,
            BossAppearAnim,
            BossTalkBefore,
            SelectOption,
            PKing,
            PKEndDelay,
            BossTalkAfter,
            Reward,
        }

        /// <summary>
        /// Talk keys are a prefix plus bossID: B is used for the talk before the game and A for the
        /// talk after, so bossID 3 gives "CustomerB_3" and "CustomerA_3".
        /// </summary>
        private const string TALK_HASH_B = "CustomerB_";
        private const string TALK_HASH_A = "CustomerA_";
        private const float DELAY_TIME = 1.0f;
        
        // 謝罪選択だった場合のディレイ
        private const float APOLOGIZE_DELAY_TIME = 0.3f;

        /// <summary>
        /// Gates Update; the selection methods and OpenRewardUI set it, and BossTalkAfter and
        /// EndPKSystem clear it.
        /// </summary>
        private bool enable = false;

        private PKState state = PKState.Null;

        /// <summary>
        /// The current mini-game stays referenced after it ends, so its IsWin and IsType can be
        /// read until the encounter finishes.
        /// </summary>
        private IMiniGame game;

        /// <summary>
        /// One countdown is shared by PKEndDelayUpdate and RewardUpdate, so each phase must reset
        /// it before it starts counting.
        /// </summary>
        private float delayTime = DELAY_TIME;

        /// <summary>
        /// A 1-based boss id used for preset lookups and talk keys; minus one, it is the index into
        /// DefeatCountData.
        /// </summary>
        private int bossID = 1;

        public CustomerPKSystem()
        {

        }

        /// <summary>
        /// Every handler registered here is removed in Release with the same delegate, so the two
        /// lists must be kept in step or a handler would keep firing after release.
        /// </summary>
        public void Initialize()
        {
            // PK系　開始
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkBefore.Register(BossTalkBefore);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossHpPK.Register(SelectTouch);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntPK.Register(SelectTouchPlus);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossApologizePK.Register(SelectApologize);

            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Register(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Register(EndPKSystem);

            // PK系　終わり
        }

        public void Release()
        {
            // PK系　開始
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkBefore.Remove(BossTalkBefore);
            
            MonoInstance<MainManager>.GetInstance().observerEvent.BossHpPK.Remove(SelectTouch);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossIntPK.Remove(SelectTouchPlus);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossApologizePK.Remove(SelectApologize);
            
            MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Remove(BossTalkAfter);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Remove(EndPKSystem);
            // PK系　終わり
        }

        // ボスPKの開始
        public void StartBossPK(int setBossID)
        {
            // enable is left false, so Update stays idle until a selection event starts a game.
            bossID = setBossID;
            // 報酬のテキストデフォルトは敗北
            MonoInstance<GameManager>.GetInstance().SetUtageParameter("IsWin", false);
            
            MonoInstance<GameManager>.GetInstance().SetUtageParameter("GameType", (int)MiniGameType.Apologize);
            
            state = PKState.BossAppearAnim;
        }

        // 会話開始
        public void BossTalkBefore()
        {
            string bossTalkHash = string.Format("{0}{1}", TALK_HASH_B, bossID);
            // When this talk finishes, OpenSelectPKOption is called back to show the option UI.
            MonoInstance<GameManager>.GetInstance().CallTalkSystem(
                bossTalkHash,
                OpenSelectPKOption,
                1
            );
            
            Core.GetUI<CustomerPKUI>().BossIdleImage(bossID);
            state = PKState.BossTalkBefore;
        }

        // ボスPKの選択UIを開く
        public void OpenSelectPKOption()
        {
            // タイマーの色を黒にする
            Core.GetUI<CustomerPKUI>().SetTimeTextColor(0);
            MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCustomerPKUI);
            // Resetting here gives PKEndDelayUpdate a full DELAY_TIME countdown once the coming
            // game ends.
            delayTime = DELAY_TIME;
            state = PKState.SelectOption;

            if (game != null)
            {
                game = null;
            }
        }

        /// <summary>
        /// Each of the three selection handlers sets enable and PKing, records GameType through
        /// SetUtageParameter and creates its game, so PKingUpdate starts ticking it on the next
        /// Update.
        /// </summary>
        public void SelectTouch()
        {
            enable = true;
            state = PKState.PKing;
            MonoInstance<GameManager>.GetInstance().SetUtageParameter("GameType", (int)MiniGameType.Touch);
            game = new TouchGame(bossID);
        }

        public void SelectTouchPlus()
        {
            enable = true;
            state = PKState.PKing;

            MonoInstance<GameManager>.GetInstance().SetUtageParameter("GameType", (int)MiniGameType.TouchPlus);
            game = new TouchPlusGame(bossID);
        }
        
        public void SelectApologize()
        {
            enable = true;
            state = PKState.PKing;

            // 謝罪選択のための設定
            MonoInstance<GameManager>.GetInstance().SetUtageParameter("GameType", (int)MiniGameType.Apologize);
            game = new ApologizeGame();
        }

        // 独自のUpdate関数
        public void Update()
        {
            if (!enable)
            {
                return;
            }

            switch (state)
            {
                // ゲーム中
                case PKState.PKing:
                    PKingUpdate();
                    break;

                // ゲーム終わり猶予
                case PKState.PKEndDelay:
                    PKEndDelayUpdate();
                    break;

                // 報酬UI（クリックでゲーム終わり）
                case PKState.Reward:
                    RewardUpdate();
                    break;
                
                default:
                    break;
            }
        }

        // ゲーム中
        protected void PKingUpdate()
        {
            // game is non-null here because PKing is only entered through a selection method that
            // assigns it.
            if (!game.IsEnd)
            {
                // ゲーム開始中
                game.Update();
            }
            else
            {
                // ゲーム終わり
                MiniGameEndEvent();
            }
        }

        // ゲーム終了時のイベント
        protected void MiniGameEndEvent()
        {
            // The game is released before its result is read; IsWin and IsType are still read from
            // the same object below and in later steps.
            game.Release();
            
            // ゲーム終わり猶予
            state = PKState.PKEndDelay;

            // ゲームの結果を送る
            MonoInstance<GameManager>.GetInstance().SetUtageParameter("IsWin", game.IsWin);

            // 報酬の設定
            SetRewardText();
            
            // 討伐数とHasAppearedの変更
            int index = bossID - 1;
            
            // bossID 1 maps to index 0, the same 1-based mapping RandomIDBossCustomer uses when it
            // reads HasAppeared.
            DefeatCountData thisDefeatCountData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[index];
            
            // Only a win increments and saves the defeat count and checks achievements.
            if (game.IsWin)
            {
                // 勝利時　討伐数をインクリメント
                thisDefeatCountData.DefeatCount++;
                thisDefeatCountData.Save();
                Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived();
            }
            // どっちも出現している
            thisDefeatCountData.HasAppeared = true;
            // HasAppeared is saved after every outcome, so this boss leaves the first pool of the
            // boss draw.
            thisDefeatCountData.SaveHasAppeared();
        }

        // 報酬配布
        protected void SetReward()
        {
            // Called from EndPKSystem, so the reward is granted only when the encounter ends. An
            // apology only adds to the apologize count; the other games pay the success or fail
            // amounts.
            if (game.IsType == MiniGameType.Apologize)
            {
                // 謝罪回数の増加
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddApologizeCount(1);
            }
            else
            {
                // Two lookups: the boss preset gives a reward id, which selects the
                // BossRewardPreset holding the success and fail amounts.
                int bossRewardID = Preset<BossCustomersPreset>.Find(bossID).reward;
                BossRewardPreset bossRewardPreset = Preset<BossRewardPreset>.Find(bossRewardID);

                int coin, exp, love;
                if (game.IsWin)
                {
                    coin = bossRewardPreset.successMoney;
                    exp = bossRewardPreset.successExp;
                    love = bossRewardPreset.successLove;
                }
                else
                {
                    coin = bossRewardPreset.failMoney;
                    exp = bossRewardPreset.failExp;
                    love = bossRewardPreset.failLove;
                }
                Reward nextReward = new Reward(coin, exp, love);
                if (nextReward != null)
                {
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddReward(nextReward);
                }
            }
        }

        // 報酬UIのテキスト用の報酬設定（報酬は配布しない）
        protected void SetRewardText()
        {
            // Uses the same amounts as SetReward but only shows them in CustomerPKUI; nothing is
            // added to save data here, and it runs for every game type.
            int bossRewardID = Preset<BossCustomersPreset>.Find(bossID).reward;
            BossRewardPreset bossRewardPreset = Preset<BossRewardPreset>.Find(bossRewardID);
            
            int coin, exp, love;
            if (game.IsWin)
            {
                coin = bossRewardPreset.successMoney;
                exp = bossRewardPreset.successExp;
                love = bossRewardPreset.successLove;
            }
            else
            {
                coin = bossRewardPreset.failMoney;
                exp = bossRewardPreset.failExp;
                love = bossRewardPreset.failLove;
            }
            Reward nextReward = new Reward(coin, exp, love);

            if (nextReward != null)
            {
                Core.GetUI<CustomerPKUI>().SetRewardText(nextReward);
            }
        }

        // ゲーム終わり猶予
        protected void PKEndDelayUpdate()
        {
            // Counts DELAY_TIME down frame by frame, about 60 frames at 60 fps; an apology game
            // skips the wait and notifies on its first frame in this state.
            if (delayTime > 0.0f && game.IsType != MiniGameType.Apologize)
            {
                delayTime -= UnityEngine.Time.deltaTime;
            }
            else
            {
                // The BossTalkAfter handler sets enable false, which stops this branch from
                // notifying again on later frames.
                MonoInstance<MainManager>.GetInstance().observerEvent.BossTalkAfter.Notify();
            }
        }

        // 会話終了
        public void BossTalkAfter()
        {
            enable = false;
            state = PKState.BossTalkAfter;
            
            string bossTalkHash = string.Format("{0}{1}", TALK_HASH_A, bossID);
            
            // After the talk, an apology goes to ApologizeEvent and the other games go to
            // OpenRewardUI.
            if (game.IsType == MiniGameType.Apologize)
            {
                MonoInstance<GameManager>.GetInstance().CallTalkSystem(
                    bossTalkHash,
                    ApologizeEvent,
                    1
                );
            }
            else
            {
                MonoInstance<GameManager>.GetInstance().CallTalkSystem(
                    bossTalkHash,
                    OpenRewardUI,
                    1
                );
            }
        }

        // 報酬表示
        public void OpenRewardUI()
        {
            // enable turns back on so RewardUpdate runs, and delayTime is reset so clicks are
            // ignored for the first DELAY_TIME seconds.
            enable = true;
            state = PKState.Reward;
            delayTime = DELAY_TIME;
            
            Core.GetUI<CustomerPKUI>().BossIdleImage(bossID);

            // Both outcomes raise BossPkReward; a win also plays the shake image for the game
            // type.
            if (game.IsWin)
            {
                Core.GetUI<CustomerPKUI>().BossShakeImage(bossID, game.IsType);
                MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Notify();
            }
            else
            {
                Core.GetUI<CustomerPKUI>().BossIdleImage(bossID);
                MonoInstance<MainManager>.GetInstance().observerEvent.BossPkReward.Notify();
            }
        }

        // 謝罪場合の処理
        public void ApologizeEvent()
        {
            // enable stays false from BossTalkAfter, so RewardUpdate never runs for an apology;
            // BossPkEnd is raised here instead of waiting for a click.
            state = PKState.Reward;
            delayTime = APOLOGIZE_DELAY_TIME;
            
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Notify();
        }

        // 報酬UIを報酬配布する事で終了
        protected void RewardUpdate()
        {
            // Clicks are read only after delayTime reaches zero; a left-button press then raises
            // BossPkEnd, whose registered handler is EndPKSystem.
            if (delayTime > 0.0f)
            {
                delayTime -= UnityEngine.Time.deltaTime;
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Notify();
                }
            }
        }

        // 終了
        public void EndPKSystem()
        {
            // SetReward runs first while game still holds the result; the state then returns to
            // Null and Update goes idle.
            SetReward();
            enable = false;
            state = PKState.Null;
        }
    }
}
