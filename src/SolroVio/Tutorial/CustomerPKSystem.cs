/*
 * Runs the tutorial's boss face-off, from the talk before the game to the reward, as a state
 * machine tied to TutorialManager observer events. Choosing a mini-game creates an IMiniGame,
 * which Update steps until it ends. The result is then saved and passed to Utage parameters, and
 * after a short delay the boss talks again. A win leads to the reward screen, while a loss or the
 * apologize game goes straight to the end event. EndPKSystem pays out and returns the state to
 * Null.
 */
using UnityEngine;
using SolroVio.Utility;

namespace SolroVio.Tutorial
{
    public class CustomerPKSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// Prefixes joined with the boss ID to form talk IDs, such as CustomerB_2 before the game
        /// with boss 2 and CustomerA_2 after it.
        /// </summary>
        const string TALK_HASH_B = "CustomerB_";
        const string TALK_HASH_A = "CustomerA_";


        /// <summary>
        /// Update acts only on PKing, PKEndDelay and Reward. The other states mark where the flow
        /// is while talk or UI drive it.
        /// </summary>
        public enum PKState
        {
            Null,
            BossAppearAnim, // ボスの登場アニメーション
            BossTalkBefore, // ゲームの概要を話す
            SelectOption, // BGを戻して、選択表示
            PKing, // PK中
            PKEndDelay, // PK終了後ディレイ
            BossTalkAfter, // ゲームの感想を話す
            Reward // 報酬を表示
        }
        const float DELAY_TIME = 1.0f;
        const float APOLOGIZE_DELAY_TIME = 0.30f;


        /// <summary>
        /// Gates Update. It is on during the mini-game, the end delay and the reward screen, and
        /// off during talks and after the end.
        /// </summary>
        bool enable = false;
        public PKState state = PKState.Null;
        float delayTime = DELAY_TIME;
        int bossID = 1;
        public IMiniGame game = null;



        // system
        public void Initialize()
        {
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkBefore.Register( BossTalkBefore );

            // 各ゲームの開始
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossHpPK.Register( SelectTouch );
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossIntPK.Register( SelectTouchPlus );
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossApologizePK.Register( SelectApologize );

            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkAfter.Register( BossTalkAfter );

            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Register( EndPKSystem );
        }

        public void Release() { }

        // functions
        public void StartBossPK( int setBossID )
        {
            // The Utage parameters start with IsWin false and GameType Apologize until a choice
            // overwrites the type.
            bossID = setBossID;

            // utageパラメーターはじめ
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "IsWin", false );
            // ゲームの種類
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "GameType", (int)MiniGameType.Apologize );

            state = PKState.BossAppearAnim;
        }

        public void SetBossID( int id )
        {
            bossID = id;
        }

        /// <summary>
        /// 会話内容を出す
        /// </summary>
        public void BossTalkBefore()
        {
            // id
            var id = TALK_HASH_B + bossID.ToString();
            // OpenSelectPKOption is passed as the callback for this talk. It opens the selection
            // screen.
            MonoInstance<GameManager>.GetInstance().CallTalkSystem( id,  OpenSelectPKOption );
            // bg変更
            Core.GetUI<CustomerPKUI>().BossIdleImage( bossID );
            // state
            state = PKState.BossTalkBefore;
        }

        /// <summary>
        /// 背景を戻して、どれで勝負するか選択
        /// </summary>
        public void OpenSelectPKOption()
        {
           // 勝負するか選ぶUI表示
           Core.GetUI<CustomerPKUI>().SetTimeTextColor( 0 );

           MonoInstance<TutorialManager>.GetInstance().OpenUI( UIState.eCustomerPKUI );

           // The delay is reset here because PKEndDelayUpdate counts it down.
           delayTime = DELAY_TIME;
           state = PKState.SelectOption;

           if( game != null ) { game = null; } // クエリバグ対策
        }
        
        public void SelectTouch()
        {
            // Each of the three choices sets enable and PKing before creating its game, so the
            // next Update steps it. The three differ only in game type and class.
            enable = true;
            state = PKState.PKing;
            // ゲームの種類
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "GameType", (int)MiniGameType.Touch );

            game = new TouchGame( bossID );
        }

        public void SelectTouchPlus()
        {
            enable = true;
            state = PKState.PKing;
            // ゲームの種類
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "GameType", (int)MiniGameType.TouchPlus );

            game = new TouchPlusGame( bossID );
        }

        public void SelectApologize()
        {
            enable = true;
            state = PKState.PKing;
            // ゲームの種類
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "GameType", (int)MiniGameType.Apologize );
            
            game = new ApologizeGame();
        }


        public void Update()
        {
            if( enable == false ) { return; }

            switch( state )
            {
                // ミニゲーム
                case PKState.PKing:
                {
                        PKingUpdate();
                        break;
                }
                                
                // ゲーム終了、ディレイ
                case PKState.PKEndDelay:
                {
                        PKEndDelayUpdate();
                        break;
                }
                

                // 報酬
                case PKState.Reward:
                {
                    RewardUpdate();
                        break;
                }

            }

        }



        /// <summary>
        /// ミニゲーム中処理
        /// </summary>
        protected void PKingUpdate()
        {
            // ゲーム中、終了時点で処理
            if( game.IsEnd == false ) { game.Update(); }
            else
            {
                // The end event runs once, because it moves the state to PKEndDelay.
                MiniGameEndEvent();
            }
        }


        protected void MiniGameEndEvent()
        {
            // 後処理
            game.Release();

            // The game is released before its IsWin is read below. The reward text always uses the
            // preset's success values, win or lose.
            state = PKState.PKEndDelay;
            // utageパラメーターに教える
            MonoInstance<GameManager>.GetInstance().SetUtageParameter( "IsWin", game.IsWin );
            // 報酬
            SetRewardText();

            // Boss IDs are 1-based: boss 1 updates DefeatCountData[0].
            int stageIndex = bossID - 1; // ステージのインデックス
            var defeatData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[stageIndex]; // データ取り出し
            // 勝ったとき
            if( game.IsWin == true )
            {
                defeatData.DefeatCount++; // 倒した人数を加算
                defeatData.Save(); // セーブ
            }
            // Appearance is recorded on a win and a loss alike. The defeat count rises only on a
            // win.
            defeatData.HasAppeared = true; // 出現したらセーブ
            defeatData.SaveHasAppeared();
        }


        protected void SetReward()
        {
            // Apologize adds one to the apologize count whatever the result. Other games pay the
            // preset's success reward only on a win.
            if( game.IsType == MiniGameType.Apologize )
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.AddApologizeCount(1);
            }
            else if( game.IsWin == true )
            {
                Reward reward;

                reward = null;
                int money, exp, love;

                // The boss preset gives a reward ID, which selects money, exp and love in the
                // reward preset.
                var rewardID = Preset<BossCustomersPreset>.Find(bossID).reward;
                var data = Preset<BossRewardPreset>.Find(rewardID);
                money = data.successMoney;
                exp = data.successExp;
                love = data.successLove;

                reward = new Reward(money, exp, love);
                // 報酬
                if (reward != null)
                {
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddReward(reward);
                }
            }
        }



        protected void SetRewardText()
        {
            Reward reward;

            reward = null;
            int money, exp, love;

            var rewardID = Preset<BossCustomersPreset>.Find( bossID ).reward;
            var data = Preset<BossRewardPreset>.Find( rewardID );
            money = data.successMoney;
            exp   = data.successExp;
            love  = data.successLove;

            reward = new Reward( money, exp, love );
            // 報酬
            if( reward != null )
            {
                Core.GetUI<CustomerPKUI>().SetRewardText( reward );
            }
        }


        /// <summary>
        /// ディレイ中処理
        /// </summary>
        protected void PKEndDelayUpdate()
        {
            // The apologize game skips the one-second wait. Notify is reached once, since
            // BossTalkAfter turns enable off and Update stops.
            if ( delayTime > 0.0f && game.IsType != MiniGameType.Apologize )
            {
                delayTime -= Time.deltaTime;
            }
            else
            {
                MonoInstance<TutorialManager>.GetInstance().observerEvent.BossTalkAfter.Notify();
            }
        }
        

        // ゲームの感想を話す
        public void BossTalkAfter()
        {
            enable = false;
            state = PKState.BossTalkAfter;

            var id = TALK_HASH_A + bossID.ToString();
            // After the apologize game, the talk ends in ApologizeEvent instead of the reward
            // screen.
            if( game.IsType == MiniGameType.Apologize ) { MonoInstance<GameManager>.GetInstance().CallTalkSystem( id, ApologizeEvent ); }
            else { MonoInstance<GameManager>.GetInstance().CallTalkSystem( id, OpenRewardUI ); }
        }

        // 勝ったとき報酬が増える
        public void OpenRewardUI()
        {
            // Update is turned back on so RewardUpdate can run the delay and wait for a click.
            enable = true;
            state = PKState.Reward;
            delayTime = DELAY_TIME;
            Core.GetUI<CustomerPKUI>().BossIdleImage( bossID );
            // PKシステムで勝敗判定しているので、終了時勝敗状態
            if( game.IsWin == true )
            {
                Core.GetUI<CustomerPKUI>().BossShakeImage( bossID, game.IsType );

                // ボスPK報酬
                MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkReward.Notify();
            }
            else
            {
                Core.GetUI<CustomerPKUI>().BossIdleImage( bossID );
                // On a loss the reward screen is skipped and the end event fires at once.
                MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Notify();
            }
        }

        public void ApologizeEvent()
        {
            // enable is still off from BossTalkAfter, so this delay is never counted down, and the
            // end event fires straight away.
            state = PKState.Reward;
            delayTime = APOLOGIZE_DELAY_TIME;
            MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Notify();
        }



        /// <summary>
        /// 報酬の表示中処理
        /// </summary>
        protected void RewardUpdate()
        {
            // Clicks are ignored for the first second. After that, a left mouse press fires the
            // end event once, since EndPKSystem turns enable off.
            if( delayTime > 0.0f )
            {
                delayTime -= Time.deltaTime;
            }
            else
            {
                if( Input.GetMouseButtonDown( 0 ) )
                {
                    MonoInstance<TutorialManager>.GetInstance().observerEvent.BossPkEnd.Notify();
                }
            }
        }

        public void EndPKSystem()
        {
            // The reward is paid here, on each of the three paths that fire the end event: a click
            // on the reward screen, a loss, or the apologize talk. game must still be set, and it
            // is cleared only when the selection screen next opens.
            SetReward();

            enable = false;
            state = PKState.Null;
        }

    }
}
