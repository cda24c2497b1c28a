/*
 * Runs the café tutorial scene. Start builds the panels and systems and registers handlers for
 * boss appearance, duel end and level-up. It then reads the saved tutorial stage and launches the
 * matching MEC coroutine. Each stage coroutine shows a TutorialPreset line and a clerk expression,
 * pauses half a second, then waits for a tap, and it polls UI or duel state each frame where the
 * player must act. Later stages are reached by each coroutine starting the next one, and the stage
 * is saved at the start of each follow-up so a restart resumes there. OpenUI keeps a single panel
 * shown through nowShowUI and nowSelectUI, which the lottery tweens and duel loops rely on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using MEC;
using Firebase.Analytics;
using UnityEngine.Purchasing;

using CafeDataTableVer2;
using UnityEngine.Events;

namespace SolroVio.Tutorial
{
    /// <summary>
    /// Scene manager for the tutorial. SetMonoInstance in Start registers this instance.
    /// uiCanvasControl is not declared here and comes from the base class; it is the parent
    /// searched for every panel and mask.
    /// </summary>
    public class TutorialManager : GameSceneManager<TutorialManager>
    {
        /// <summary>
        /// Canvas that hosts ClickObjectUI. OpenUI enables its root only while the character panel
        /// is the chosen state.
        /// </summary>
        [Header("物件點擊Canvas元件")]
        [SerializeField]
        protected GameObject spriteCanvasControl;

        /// <summary>
        /// Canvas that receives TopUI, while every other panel is added under uiCanvasControl.
        /// </summary>
        [Header("使用者訊息Canvas元件")]
        public GameObject UserCanvasControl;

        /// <summary>
        /// Last panel passed to ShowUI. OpenUI hides it before showing the next one, so at most one
        /// panel is up. It is null until the first OpenUI call.
        /// </summary>
        private IUserInterface nowShowUI; //現在正在呈現的UI
        public Factory Factory { get; private set; }

        /// <summary>
        /// Event channels used by the handlers registered in Start. Stage coroutines notify
        /// BossAppear, and the Level_1 branch notifies the level, exp and money channels after
        /// resetting the player.
        /// </summary>
        public ObserverEvent observerEvent = new ObserverEvent();

        /// <summary>
        /// True between a BossAppear notification and a BossPkEnd notification, since only those
        /// two handlers write it.
        /// </summary>
        public bool bossAppear { get; private set; }

        /// <summary>
        /// State last applied by OpenUI. A request equal to this value is turned into eCharacterUI,
        /// which gives the toggle behaviour.
        /// </summary>
        private UIState nowSelectUI;

        //無法預先開Close的UI
        private ClickObjectUI clickObjectUI;
        /// <summary>
        /// Panel handles created once in Start with Core.AddUI and kept for direct calls from the
        /// stage coroutines.
        /// </summary>
        private CharacterUI characterUI;
        private ClerkUI clerkUI;
        private BossAppearUI bossAppearUI;
        private CustomerPKUI customerPKUI;
        private LotteryUI lotteryUI;
        private TopUI topUI;
        private BottomUI bottomUI;
        private LoadingUI loadingUI;

        /// <summary>
        /// System handles kept from Core.AddSystem in Start. CustomerSystem is not stored and is
        /// fetched through Core.GetSystem each time it is used.
        /// </summary>
        private CustomerPKSystem customerPKSystem;
        private TrainingSystem trainingSystem;
        private BGCanvasSystem bGCanvasSystem;

        //角色表情
        private Sprite expression_1;
        /// <summary>
        /// Filled in Start by Resources.Load, which yields null when the sprite is not found under
        /// the clerk texture folder.
        /// </summary>
        private Sprite expression_2;
        private Sprite expression_3;
        private Sprite expression_6;
        private Sprite expression_7;
        private Sprite expression_8;
        private Sprite expression_9;

        //區域蒙罩1
        private Transform tutorialMask;
        //加客人UI
        private Transform addCustomerTrans;
        //BOSS登場動畫
        private GameObject bossAppearAnim;
        //PK選項蒙罩
        private Transform pkButtonMask;
        //PK血量選項
        private Transform pkHpButton;
        //PK問答選項
        private Transform pkTalkButton;
        //打工選項蒙罩
        private GameObject clerkButtonMask;
        //購買打工蒙罩
        private GameObject buyClerkButtonMask;
        //BossTalk蒙罩
        private GameObject bossTalkMask;

        /// <summary>
        /// 初始化
        /// </summary>
        private void Start()
        {
            // Registered before any panel or system is created, so the instance is already set
            // when the Core.Add calls below run.
            SetMonoInstance(this);

            //相關物件初始化(不分場景)
            Factory = new Factory();
            // Panels are attached to three canvases: TopUI to UserCanvasControl, ClickObjectUI to
            // spriteCanvasControl, and the rest to uiCanvasControl. The handles must exist before
            // OpenUI below, which calls into clickObjectUI and characterUI.
            bottomUI = Core.AddUI<BottomUI>(uiCanvasControl);
            topUI = Core.AddUI<TopUI>(UserCanvasControl);
            characterUI = Core.AddUI<CharacterUI>(uiCanvasControl);
            clerkUI = Core.AddUI<ClerkUI>(uiCanvasControl);
            bossAppearUI = Core.AddUI<BossAppearUI>(uiCanvasControl);
            customerPKUI = Core.AddUI<CustomerPKUI>(uiCanvasControl);
            lotteryUI = Core.AddUI<LotteryUI>(uiCanvasControl);
            clickObjectUI = Core.AddUI<ClickObjectUI>(spriteCanvasControl);
            loadingUI = Core.AddUI<LoadingUI>(uiCanvasControl);
            Core.AddSystem<CustomerSystem>();
            customerPKSystem = Core.AddSystem<CustomerPKSystem>();
            trainingSystem = Core.AddSystem<TrainingSystem>();

            //觀察者相關
            observerEvent.BossAppear.Register(() =>
            {
                // Every boss appearance switches to the boss music and opens the boss-appear
                // panel. Both day-2 stages trigger this by notifying BossAppear at their start.
                bossAppear = true;
                MonoInstance<GameManager>.GetInstance().SetUtageTrainingLevel();
                Singleton<AudioController>.Instance.OnPlayClip("BGM03");
                OpenUI(UIState.eBossAppearUI);
            });
            observerEvent.BossPkEnd.Register(() =>
            {
                // Duel end restores the normal music and reopens the character panel. Reopening
                // that panel is the condition _WaitForBackToCharacterUI polls for after each duel.
                bossAppear = false; Singleton<AudioController>.Instance.OnPlayClip("BGM01");
                OpenUI(UIState.eCharacterUI);
            });
            observerEvent.PlayerLevelUp.Register(() =>
            {
                // Customer and boss customer presets are rebuilt whenever the level changes. This
                // runs again in the Level_1 branch after the level is reset to 1.
                Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
                Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
            });

            //UI初始化
            OpenUI(UIState.eCharacterUI);
            Singleton<AudioController>.Instance.OnPlayClip(bgm); //角色UI裡面有之後會建議玩家講話的客人所以一開始就要播
            // Presets are refreshed here whatever the saved stage is, so customers match the
            // loaded level before any stage coroutine runs.
            Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
            Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
            Core.GetUI<TopUI>().UpdateTicketDisplay();

            //教學流程
            var spriteResourcePath = "TalkScenario/Texture/Character/Clerk/";
            // Each expression is loaded by appending a sprite name to the clerk texture folder
            // path.
            expression_1 = Resources.Load<Sprite>(string.Format("{0}S001", spriteResourcePath));
            expression_2 = Resources.Load<Sprite>(string.Format("{0}S002", spriteResourcePath));
            expression_3 = Resources.Load<Sprite>(string.Format("{0}S003", spriteResourcePath));
            expression_3 = Resources.Load<Sprite>(string.Format("{0}S003", spriteResourcePath));
            expression_6 = Resources.Load<Sprite>(string.Format("{0}S006", spriteResourcePath));
            expression_7 = Resources.Load<Sprite>(string.Format("{0}S007", spriteResourcePath));
            expression_8 = Resources.Load<Sprite>(string.Format("{0}S008", spriteResourcePath));
            expression_9 = Resources.Load<Sprite>(string.Format("{0}S009", spriteResourcePath));

            // Transform.Find paths are relative to uiCanvasControl and must match the prefab
            // hierarchy. A missing child gives null, and the .gameObject reads below would then
            // throw.
            tutorialMask = uiCanvasControl.transform.Find("TutorialMask");
            addCustomerTrans = uiCanvasControl.transform.Find("AddCustomer");
            bossAppearAnim = uiCanvasControl.transform.Find("BossAppearUI").gameObject;
            // The PK mask and the two PK option buttons share the SelectOption parent.
            // OpenHpPKButtonMask and OpenTalkPKButtonMask depend on this when they reorder
            // siblings around the mask.
            pkButtonMask = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/TutorialMask");
            pkHpButton = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/HpButton");
            pkTalkButton = uiCanvasControl.transform.Find("CustomerPKUI/SelectOption/TalkButton");
            clerkButtonMask = uiCanvasControl.transform.Find("BottomUI/BG/TutorialMask").gameObject;
            buyClerkButtonMask = uiCanvasControl.transform.Find("ClerkUI/GroupUI/TutorialMask").gameObject;
            bossTalkMask = uiCanvasControl.transform.Find("TopUI/Mask").gameObject;

            // The saved integer is cast to TutorialState. Done, or any value not listed, falls to
            // default and starts no coroutine, so the scene opens with the panels only.
            switch ((TutorialState)MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.State)
            {
                case TutorialState.Level_1:
                    // A fresh day 1 resets level, exp and money and notifies each display. It also
                    // adds six lottery tickets, which LotteryButtonEvent later checks for, and
                    // saves player data before the tutorial starts.
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level = 1;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.LevelExp = 0;
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Money = 0;
                    observerEvent.PlayerLevelUp.Notify();
                    observerEvent.PlayerExpUp.Notify();
                    observerEvent.MoneyUpdate.Notify();
                    MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(6);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Save();
                    // RunCoroutine returns without waiting, so Start carries on to the login-time
                    // save while the stage plays out over later frames.
                    Timing.RunCoroutine(_TutorialProcess_Level_1());
                    break;
                case TutorialState.Level_2_1:
                    Timing.RunCoroutine(_TutorialProcess_Level_2_1());
                    // On a day-2 resume, TopUI is moved from uiCanvasControl under the MaskUI node
                    // of the user canvas. GameObject.Find only finds that node if it is active.
                    Transform userUI = uiCanvasControl.transform.Find("TopUI");
                    userUI.SetParent(GameObject.Find("UserCanvas/RootUI/MaskUI").transform);
                    break;
                case TutorialState.Level_2_2:
                    //開場ui動畫跟殺無差別攻擊
                    Timing.RunCoroutine(_TutorialProcess_Level_2_2());
                    //還原
                    Transform topUITransform = uiCanvasControl.transform.Find("TopUI");
                    // Same reparenting as the Level_2_1 branch, applied when resuming directly at
                    // the second duel.
                    topUITransform.SetParent(GameObject.Find("UserCanvas/RootUI/MaskUI").transform);
                    break;
                case TutorialState.Level_3:
                    // Days 3 and 4 resume straight into their coroutines with no reset of player
                    // data.
                    Timing.RunCoroutine(_TutorialProcess_Level_3());
                    break;
                case TutorialState.Level_4:
                    Timing.RunCoroutine(_TutorialProcess_Level_4());
                    break;
                default:
                    break;
            }

            //存檔
            MonoInstance<GameManager>.GetInstance().SaveSystem.SavePreviousLoginTime();
        }

        /// <summary>
        /// 更新
        /// </summary>
        protected void Update()
        {
            //這個用來讓他停在跑動畫中期
            bossAppearUI.Update();

            // These panels get no Update of their own here; they advance only through this
            // forwarding, and so only while this component is enabled.
            clickObjectUI.Update();
            lotteryUI.Update();
        }

        /// <summary>
        /// Gets the current user interface state.
        /// </summary>
        /// <returns>The current user interface state.</returns>
        public UIState GetCurrentUIState()
        {
            // After a toggle this returns eCharacterUI, not the state that was requested.
            return nowSelectUI;
        }

        /// <summary>
        /// Switches the visible panel. Requesting the state already selected falls back to the
        /// character panel: with nowSelectUI at eLottery, OpenUI(eLottery) hides the lottery and
        /// shows the character panel. A state missing from the switch hides the current panel and
        /// shows nothing, yet it is still recorded in nowSelectUI.
        /// </summary>
        public void OpenUI(UIState SetUIID)
        {
            UIState targetUI = SetUIID;
            if (nowSelectUI == SetUIID)
            {
                targetUI = UIState.eCharacterUI;
            }

            // Skipped on the first call, when no panel has been shown yet.
            if (nowShowUI != null)
            {
                nowShowUI.Hide(false);
            }

            clickObjectUI.SetActiveCanvasRoot(targetUI == UIState.eCharacterUI); //只有在看角色UI的時候可以點桌子跟貓貓

            switch (targetUI)
            {
                case UIState.eCharacterUI:
                    ShowUI(characterUI, true, false);
                    break;

                case UIState.eClerkUI:
                    ShowUI(clerkUI, true, true);
                    break;

                case UIState.eBossAppearUI:
                    ShowUI(bossAppearUI, true, false);
                    break;

                case UIState.eCustomerPKUI:
                    // The PK panel is the only one shown with both ShowUI flags off.
                    ShowUI(customerPKUI, false, false);
                    break;

                case UIState.eLottery:
                    ShowUI(lotteryUI, true, true);
                    break;

                default:
                    break;
            }

            nowSelectUI = targetUI;
            // Runs after every switch, including toggles, so CustomerSystem sees the new
            // nowSelectUI when it checks its tap button.
            Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        }

        /// <summary>
        /// 顯示UI
        /// </summary>
        private void ShowUI(IUserInterface IUI, bool fade = true, bool moveUp = true)
        {
            // The panel is recorded only after Show, so the next OpenUI hides exactly this one.
            IUI.Show(fade, moveUp);
            nowShowUI = IUI;
        }

        /// <summary>
        /// MiddleMoney (100), BigMoney (300), Exp_Small (3) and Exp_Large (10) ignore count.
        /// Kanban, Exp, CoffeeBean, Cake and CatCoin add count. Only the money and exp cases call a
        /// save here. Null and unlisted rewards do nothing.
        /// </summary>
        public void GetReward(RewardType reward, int count = 1)
        {
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(100);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                    break;

                case RewardType.BigMoney:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddMoney(300);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveMoney();
                    break;

                case RewardType.Kanban:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddKanban(count);
                    break;

                case RewardType.Exp:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(count);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;

                case RewardType.CoffeeBean:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCoffeeBeans(count);
                    break;

                case RewardType.Cake:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCake(count);
                    break;

                case RewardType.CatCoin:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);
                    break;

                case RewardType.Exp_Small:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(3);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;

                case RewardType.Exp_Large:
                    MonoInstance<GameManager>.GetInstance().SaveSystem.AddExp(10);
                    MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.SaveExp();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 等待玩家觸螢
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> _WaitForTouch()
        {
            // Checks once per frame and ends on the first frame mouse button 0 goes down, which
            // Unity also reports for a touch by default. Callers wrap it in WaitUntilDone to block
            // a stage until the player taps.
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// 修改教學-打工貓咪離開後播放對話&&修改教學順序流程
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> _TutorialProcess_Level_1()
        {
            // Each dialogue step follows the same pattern: set the text and expression, wait 0.5
            // s, then wait for a tap. Because _WaitForTouch starts only after the pause, a tap in
            // that half second is never read, so one tap cannot skip two lines.
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(1).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(2).text);
            characterUI.SetExpression(expression_3);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(3).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(4).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            //生成教學客人
            Customer cat = Core.GetSystem<CustomerSystem>().AddCustomer(1);    //開場客人
            // The stage stops accepting taps here and polls until the spawned customer's movement
            // state reaches Leave, meaning the guest has been served and is going. If it never
            // reaches Leave, the tutorial waits forever.
            while (true)
            {
                if (cat.Movement.action == ENUM_CAIState.Leave)
                {
                    break;
                }

                yield return 0;
            }

            yield return Timing.WaitForSeconds(0.5f);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(5).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(6).text);
            // TopUI masks highlight the money display, then the level display, and are cleared
            // before the next step.
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Money);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(7).text);
            characterUI.SetExpression(expression_2);
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Level);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(8).text);
            characterUI.SetExpression(expression_1);
            Core.GetUI<TopUI>().SetTutorialMask(false, TopUITutorial.Null);
            tutorialMask.gameObject.SetActive(true);
            addCustomerTrans.SetSiblingIndex(tutorialMask.GetSiblingIndex() + 1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(9).text);
            characterUI.SetExpression(expression_7);
            tutorialMask.gameObject.SetActive(false);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(10).text);
            characterUI.SetExpression(expression_1);
            Core.GetUI<TopUI>().SetTutorialMask(true, TopUITutorial.Lottery);
            addCustomerTrans.SetSiblingIndex(0);

            yield return Timing.WaitForSeconds(0.5f);

            // Ticket buttons are wired to LotteryButtonEvent. From here no tap advances the stage;
            // the loop waits for the lottery panel to become visible, hides the talk and the top
            // mask, and ends. Day 1 continues only from the reward dialog opened in
            // LotteryButtonEvent.
            topUI.InitializeLotteryUIButton();
            Core.GetUI<LotteryUI>().InitializeLotteryButtons(LotteryButtonEvent);

            while (true)
            {
                if (Core.GetUI<LotteryUI>().IsVisible())
                {
                    characterUI.SetActiveTalk(false);
                    Core.GetUI<TopUI>().SetTutorialMask(false, TopUITutorial.Null);
                    break;
                }

                yield return 0;
            }
        }

        private IEnumerator<float> _TutorialOver_Level_1()
        {
            // The next stage is saved before the closing lines, so leaving during them resumes at
            // day 2.
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_2_1);

            characterUI.SetActiveTalk(true);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(11).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(12).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            // The day-1 analytics event is logged before switching to MainScene.
            CatCafeAnalytics.Help1Event();
            MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
        }

        /// <summary>
        /// Draws a ticket. The roll is taken before any tween, one ticket is deducted, and all
        /// lottery and menu input is locked. A two-step DOTween scale reveals the reward, then
        /// unlocks input and shows a dialog. The reward is granted only from that dialog's button,
        /// which also starts _TutorialOver_Level_1.
        /// </summary>
        private void LotteryButtonEvent(Button ticketButton)
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            int chance = Tools.GetRandom(1, 101);

            // Checked before the deduction, so only drawing from a stock of exactly six, as left
            // by the day-1 setup on a stock that was empty, refreshes the lottery completion time.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count == 6)
            {
                Core.GetUI<LotteryUI>().RefreshCompleteTime();
            }
            // The updated count picks which ticket slot TopUI disables. Buttons, the menu button
            // and the background close are locked until the second tween completes.
            MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.AddCount(-1);
            int count = MonoInstance<GameManager>.GetInstance().SaveSystem.LotteryData.Count;
            Core.GetUI<TopUI>().SetTicketEnabled(count, false);
            Core.GetUI<LotteryUI>().SetButtonsInteractable(false);
            Core.GetUI<BottomUI>().EnableMenuButton(false);
            Core.GetUI<LotteryUI>().SetBGCloseButtonInteractable(false);

            var buttonRectTrans = ticketButton.image.rectTransform;
            // The button grows to 1.8x in 0.2 s. On completion it swaps to the reward sprite,
            // shrinks back to 1x in 0.7 s, and then restores the original sprite.
            buttonRectTrans.DOScale(new Vector3(1.8f, 1.8f), 0.2f).OnComplete(delegate {
                //Check condition and select reward type
                RewardType reward = RewardType.Null;
                int chanceDown = 0;
                int chanceUp = 0;
                // Cumulative range lookup over LOTTERY_REWARD_CHANCE: entry i covers rolls in
                // (chanceDown, chanceUp]. With a table of 40, 30, 30 and a roll of 55, entry 0
                // covers 1–40 and misses, while entry 1 covers 41–70 and hits. A roll above the
                // table's total leaves reward as Null.
                for (int i = 0; i < ConstData.LOTTERY_REWARD_CHANCE.Length; i++)
                {
                    chanceUp += ConstData.LOTTERY_REWARD_CHANCE[i];
                    if (chance > chanceDown && chance <= chanceUp)
                    {
                        // Index i maps to enum value i + 1, so the table's order must follow
                        // RewardType's order starting after Null.
                        reward = (RewardType)(i + 1);
                        break;
                    }
                    chanceDown = chanceUp;
                }

                // The original sprite is kept so the same ticket button can show its reward and
                // then return to its normal look.
                var originSprite = ticketButton.image.sprite;
                var rewardSprite = Factory.GetRewardSprite(reward, ticketButton.image);
                ticketButton.image.sprite = rewardSprite;
                ticketButton.image.SetNativeSize();

                buttonRectTrans.DOScale(new Vector3(1f, 1f), 0.7f).OnComplete(delegate {
                    ticketButton.image.sprite = originSprite;
                    ticketButton.image.SetNativeSize();

                    // The lottery is the current state, so this hides it and returns to the
                    // character panel before the dialog opens.
                    OpenUI(UIState.eCharacterUI);
                    Core.GetUI<LotteryUI>().SetButtonsInteractable(true);
                    Core.GetUI<BottomUI>().EnableMenuButton(true);
                    Core.GetUI<LotteryUI>().SetBGCloseButtonInteractable(true);

                    Singleton<AudioController>.Instance.PlayOneShot("SE06");

                    //Display collect reward dialog
                    int rewardCount = 1;
                    string btnText = Preset<SystemPreset>.Find(69).text;
                    string rewardName = Factory.GetRewardName(reward);
                    // With rewardCount fixed at 1, the name is shown without the "x count" suffix.
                    rewardName = (rewardCount <= 1) ? rewardName : string.Format("{0} x {1}", rewardName, rewardCount.ToString());
                    string descript = string.Format(Preset<SystemPreset>.Find(67).text, rewardName);
                    // The dialog takes a single action: grant the reward, unwire the lottery
                    // button on TopUI, and start the day-1 ending.
                    MonoInstance<GameManager>.GetInstance().OpenDialog3Button(
                        descript,
                        () => {
                            Singleton<AudioController>.Instance.PlayOneShot("SE12");
                            GetReward(reward, rewardCount);
                            topUI.UninitializeLotteryUIButton();
                            Timing.RunCoroutine(_TutorialOver_Level_1());
                        },
                        btnText
                    );
                });
            });
        }

        /// <summary>
        /// 第2天教學播放流程
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> _TutorialProcess_Level_2_1()
        {
            //開場ui動畫跟殺無差別攻擊
            observerEvent.BossAppear.Notify();

            // The 3 s wait leaves room for the boss-appear panel opened by the BossAppear handler.
            // The character panel and area mask then return for the briefing.
            yield return Timing.WaitForSeconds(3f);
            tutorialMask.gameObject.SetActive(true);
            OpenUI(UIState.eCharacterUI);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(13).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_6);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(14).text);
            characterUI.SetExpression(expression_7);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(15).text);
            characterUI.SetExpression(expression_8);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(16).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(17).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            // The first duel runs as its own coroutine and is not awaited, so this stage ends
            // here.
            Timing.RunCoroutine(_PKProcess_1());
        }

        /// <summary>
        /// Runs one duel against boss 34. It waits for the pre-fight talk to leave BossTalkBefore,
        /// highlights the HP option, and waits for PKing. It then waits for the character panel to
        /// come back and checks the result. A loss shows a line, restarts the boss music and starts
        /// this coroutine again, so the duel repeats with no limit until it is won.
        /// </summary>
        private IEnumerator<float> _PKProcess_1()
        {
            // This opens the boss panel only because the character panel was selected just before;
            // if eBossAppearUI were already selected, OpenUI would toggle back to the character
            // panel instead.
            OpenUI(UIState.eBossAppearUI);
            bossAppearUI.Play("OverFade", 1f);
            customerPKSystem.SetBossID(34);
            customerPKSystem.BossTalkBefore();
            bossTalkMask.SetActive(true);
            tutorialMask.gameObject.SetActive(false);

            while (true)
            {
                if (customerPKSystem.state != CustomerPKSystem.PKState.BossTalkBefore) { break; }

                yield return 0;
            }

            // The talk mask is dropped and the option mask raised so only the option placed above
            // it can be pressed.
            bossTalkMask.SetActive(false);
            pkButtonMask.gameObject.SetActive(true);
            OpenHpPKButtonMask();

            while (true)
            {
                if (customerPKSystem.state == CustomerPKSystem.PKState.PKing) { break; }

                yield return 0;
            }

            // The top mask is shown again for the duel itself, until the character panel returns.
            bossTalkMask.SetActive(true);
            CoroutineHandle waitForBackToCharacterUI = Timing.RunCoroutine(_WaitForBackToCharacterUI());
            yield return Timing.WaitUntilDone(waitForBackToCharacterUI);

            if (customerPKSystem.game.IsWin)
            {
                Timing.RunCoroutine(_PKMiddle());
            }
            else
            {
                characterUI.DisplayTalk(Preset<TutorialPreset>.Find(18).text);
                characterUI.SetExpression(expression_9);

                yield return Timing.WaitForSeconds(0.5f);

                CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
                yield return Timing.WaitUntilDone(waitForTouch);

                // Duel end switched to the normal music, so the boss music is restored before the
                // retry.
                Singleton<AudioController>.Instance.OnPlayClip("BGM03");

                Timing.RunCoroutine(_PKProcess_1());
            }
        }

        private IEnumerator<float> _PKMiddle()
        {
            // Saved on the first win so a restart skips the first duel.
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_2_2);

            tutorialMask.gameObject.SetActive(false);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(19).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(20).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(21).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(22).text);
            characterUI.SetExpression(expression_7);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            Timing.RunCoroutine(_TutorialProcess_Level_2_2());
        }

        /// <summary>
        /// Second-duel briefing. It is entered from _PKMiddle, or directly from Start when resuming
        /// at Level_2_2, and plays the same boss opening as day 2 before the duel.
        /// </summary>
        private IEnumerator<float> _TutorialProcess_Level_2_2()
        {
            //開場ui動畫跟殺無差別攻擊
            observerEvent.BossAppear.Notify();

            yield return Timing.WaitForSeconds(3f);
            tutorialMask.gameObject.SetActive(true);
            OpenUI(UIState.eCharacterUI);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(23).text);
            characterUI.SetActiveTalk(true);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(24).text);
            // The previous line's expression is kept for this line.
            characterUI.SetActiveTalk(true);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            Timing.RunCoroutine(_PKProcess_2());
        }

        /// <summary>
        /// Same flow as _PKProcess_1, but against boss 35 with the talk option highlighted. A win
        /// leads to _PKEnd, and a loss restarts this coroutine.
        /// </summary>
        private IEnumerator<float> _PKProcess_2()
        {
            OpenUI(UIState.eBossAppearUI);
            bossAppearUI.Play("OverFade", 1f);
            customerPKSystem.SetBossID(35);
            customerPKSystem.BossTalkBefore();
            bossTalkMask.SetActive(true);
            tutorialMask.gameObject.SetActive(false);

            while (true)
            {
                if (customerPKSystem.state != CustomerPKSystem.PKState.BossTalkBefore)
                {
                    break;
                }

                yield return 0;
            }

            bossTalkMask.SetActive(false);
            pkButtonMask.gameObject.SetActive(true);
            OpenTalkPKButtonMask();

            while (true)
            {
                if (customerPKSystem.state == CustomerPKSystem.PKState.PKing)
                {
                    break;
                }

                yield return 0;
            }

            bossTalkMask.SetActive(true);
            CoroutineHandle waitForBackToCharacterUI = Timing.RunCoroutine(_WaitForBackToCharacterUI());
            yield return Timing.WaitUntilDone(waitForBackToCharacterUI);

            if (customerPKSystem.game.IsWin)
            {
                Timing.RunCoroutine(_PKEnd());
            }
            else
            {
                characterUI.DisplayTalk(Preset<TutorialPreset>.Find(18).text);
                characterUI.SetExpression(expression_9);

                yield return Timing.WaitForSeconds(0.5f);

                CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
                yield return Timing.WaitUntilDone(waitForTouch);

                Singleton<AudioController>.Instance.OnPlayClip("BGM03");

                Timing.RunCoroutine(_PKProcess_2());
            }
        }

        private IEnumerator<float> _PKEnd()
        {
            // Saved on the second win so a restart resumes at the helper step.
            MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Level_3);

            tutorialMask.gameObject.SetActive(false);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(25).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(26).text);
            characterUI.SetExpression(expression_1);

            yield return Timing.WaitForSeconds(0.5f);

            waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            // Day 3 follows in the same scene with no reload.
            Timing.RunCoroutine(_TutorialProcess_Level_3());
        }

        /// <summary>
        /// Finishes on the first frame the character panel reports visible, including the very
        /// first check if it is already visible when started.
        /// </summary>
        private IEnumerator<float> _WaitForBackToCharacterUI()
        {
            while (true)
            {
                if (characterUI.IsVisible()) { break; }

                yield return 0;
            }
        }

        /// <summary>
        /// 第3天教學播放流程
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> _TutorialProcess_Level_3()
        {
            // Day 3 is one line. The talk is then hidden and cleared, and the player is steered to
            // the helper button under its mask. The coroutine ends once the buy mask is shown,
            // with no further step here.
            tutorialMask.gameObject.SetActive(false);
            characterUI.SetActiveTalk(true);

            //先講個話
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(27).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            characterUI.SetActiveTalk(false);
            characterUI.DisplayTalk(string.Empty);
            characterUI.SetExpression(expression_1);

            OpenClerkUIButtonMask();
            bottomUI.InitializeClerkButton();
            // The selection is set before the panel is opened, so the helper panel opens with
            // index 2 selected.
            clerkUI.SetCurrentSelectionIndex(2);

            while (true)
            {
                if (clerkUI.IsVisible()) { break; }

                yield return 0;
            }

            // After the helper panel opens, the bottom helper button is made uninteractable and
            // its mask removed, and the mask over the buy control is shown.
            bottomUI.UninteractClerkButton();
            clerkButtonMask.SetActive(false);
            OpenBuyClerkButtonMask();
        }

        private IEnumerator<float> _TutorialProcess_Level_4()
        {
            // Day 4 is one line followed by the review prompt.
            characterUI.SetActiveTalk(true);
            characterUI.DisplayTalk(Preset<TutorialPreset>.Find(28).text);
            characterUI.SetExpression(expression_2);

            yield return Timing.WaitForSeconds(0.5f);

            CoroutineHandle waitForTouch = Timing.RunCoroutine(_WaitForTouch());
            yield return Timing.WaitUntilDone(waitForTouch);

            CatCafeAnalytics.Help2Event();

            // Both dialog buttons mark the tutorial Done and load MainScene. Only the first also
            // opens the comment page.
            MonoInstance<GameManager>.GetInstance().OpenDialog2Button(
                Preset<TutorialPreset>.Find(29).text,
                () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<GameManager>.GetInstance().OpenCommentURL();
                    MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Done);
                    MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
                },
                () =>
                {
                    Singleton<AudioController>.Instance.PlayOneShot("SE12");
                    MonoInstance<GameManager>.GetInstance().SaveSystem.TutorialData.SetTutorialState(TutorialState.Done);
                    MonoInstance<GameManager>.GetInstance().LoadScene("MainScene");
                }
            );
        }

        /// <summary>
        /// Passes a boss ID straight to CustomerPKSystem for callers outside this class.
        /// </summary>
        public void StartBossPK(int setBossID)
        {
            customerPKSystem.StartBossPK(setBossID);
        }

        /// <summary>
        /// 血讚PK前蒙罩
        /// </summary>
        private void OpenHpPKButtonMask()
        {
            // Places the talk option just below the mask and the HP option just above it. For
            // example, with the mask at index 3, talk moves to 2 and HP to 4, so only HP draws
            // over the mask. The mask's index is read again for the second call because the first
            // move can shift it.
            pkTalkButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() - 1);
            pkHpButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() + 1);
        }

        /// <summary>
        /// 對話PK前蒙罩
        /// </summary>
        private void OpenTalkPKButtonMask()
        {
            // Mirror of OpenHpPKButtonMask: the talk option goes above the mask and HP below it,
            // leaving only the talk option clickable.
            pkTalkButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() + 1);
            pkHpButton.SetSiblingIndex(pkButtonMask.GetSiblingIndex() - 1);
        }

        /// <summary>
        /// 打工前蒙罩
        /// </summary>
        private void OpenClerkUIButtonMask()
        {
            // Activated on day 3 before the bottom helper button is initialised. Day 3 deactivates
            // it once the helper panel is visible.
            clerkButtonMask.SetActive(true);
        }

        /// <summary>
        /// 購買打工前蒙罩
        /// </summary>
        private void OpenBuyClerkButtonMask()
        {
            // Activated on day 3 only after the helper panel becomes visible.
            buyClerkButtonMask.SetActive(true);
        }
    }
}
