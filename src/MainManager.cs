/*
 * Drives the main game scene. On Start it builds the scene's UI panels and game systems through
 * Core, and wires observer events for boss fights, level-ups and the shop. It then opens the
 * character screen and runs the startup customer, offline and achievement checks. OpenUI switches
 * between panels: it tracks the shown panel and the selected state, returns to the character
 * screen when the same state is picked twice, and makes an Easy Save backup on each call. Other
 * methods route boss fights, customer spawning, rewards and backup dialogs into the systems and
 * into GameManager's SaveSystem.
 */
using Firebase.Analytics;
using SolroVio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms.Impl;

public class MainManager : GameSceneManager<MainManager>
{

    #region 介面變數區
    [Header("物件點擊Canvas元件")]
    [SerializeField]
    protected GameObject spriteCanvasControl;

    [Header("背景Canvas元件")]
    public GameObject BgCanvasControl;

    [Header("使用者訊息Canvas元件")]
    public GameObject UserCanvasControl;
    #endregion

    #region 物件參考區
    /// <summary>
    /// nowShowUI is the panel last shown by ShowUI, and nowSelectUI is the state last recorded by
    /// OpenUI. The two can differ when a state has no panel case.
    /// </summary>
    private IUserInterface nowShowUI;
    private UIState nowSelectUI;

    private BottomUI bottomUI;
    private TopUI topUI;
    private CharacterUI characterUI;
    private AnimationUI animationUI;
    private ClerkUI clerkUI;
    private DecorateUI decorateUI;
    private GalleryUI galleryUI;
    private OptionUI optionUI;
    private PersonalUI personalUI;
    private LevelUpMsgUI levelUpMsgUI;
    private BossAppearUI bossAppearUI;
    private ShopUI shopUI;
    private CustomerPKUI customerPKUI;
    private LotteryUI lotteryUI;
    private AchievementUI achievementUI;

    private ClickObjectUI clickObjectUI; //物件點擊執行系統
    private LoadingUI loadingUI;

    private CustomerPKSystem customerPKSystem; //Boss戰鬥系統
    private TrainingSystem trainingSystem;
    private BGCanvasSystem bGCanvasSystem;
    #endregion

    /// <summary>
    /// Assigned a new instance in Start.
    /// </summary>
    public Factory Factory { get; private set; }

    #region 網路狀態檢查
    protected const int NotReachable = 0;
    protected const int ReachableViaLocalAreaNetwork = 1;
    protected const int ReachableViaCarrierDataNetwork = 2;
    /// <summary>
    /// Returns the reachability result captured once in Start; nothing in this class refreshes it.
    /// </summary>
    public bool ConnectionNetwork { get { return nowConnectionNetwork; } }
    protected bool nowConnectionNetwork;
    #endregion

    /// <summary>
    /// Set to true by the BossAppear handler and to false by the BossPkEnd handler.
    /// </summary>
    public bool bossAppear { get; private set; }

    public ObserverEvent observerEvent = new ObserverEvent();

    protected void Start()
    {
        SetMonoInstance(this);

        this.Factory = new Factory();

        this.bossAppear = false;

        //使用 NS2.0 (Neo System 2.0) 架構的 UI元件 建立
        #region 建立UI物件實體，參考變數

        bottomUI = Core.AddUI<BottomUI>(uiCanvasControl);
        // The top bar goes on the user-info canvas and the click-object layer goes on the sprite
        // canvas. The other panels share uiCanvasControl.
        topUI = Core.AddUI<TopUI>(UserCanvasControl);
        characterUI = Core.AddUI<CharacterUI>(uiCanvasControl);
        animationUI = Core.AddUI<AnimationUI>(uiCanvasControl);
        clerkUI = Core.AddUI<ClerkUI>(uiCanvasControl);
        decorateUI = Core.AddUI<DecorateUI>(uiCanvasControl);
        galleryUI = Core.AddUI<GalleryUI>(uiCanvasControl);
        optionUI = Core.AddUI<OptionUI>(uiCanvasControl);
        personalUI = Core.AddUI<PersonalUI>(uiCanvasControl);
        levelUpMsgUI = Core.AddUI<LevelUpMsgUI>(uiCanvasControl);
        bossAppearUI = Core.AddUI<BossAppearUI>(uiCanvasControl);
        customerPKUI = Core.AddUI<CustomerPKUI>(uiCanvasControl);
        shopUI = Core.AddUI<ShopUI>(uiCanvasControl);
        lotteryUI = Core.AddUI<LotteryUI>(uiCanvasControl);
        achievementUI = Core.AddUI<AchievementUI>(uiCanvasControl);
        clickObjectUI = Core.AddUI<ClickObjectUI>(spriteCanvasControl);
        loadingUI = Core.AddUI<LoadingUI>(uiCanvasControl);
        #endregion

        #region 建立遊戲系統實體，參考變數
        // CustomerSystem and TimeSystem are not cached; later code fetches them with
        // Core.GetSystem.
        Core.AddSystem<CustomerSystem>();
        Core.AddSystem<TimeSystem>();
        customerPKSystem = Core.AddSystem<CustomerPKSystem>();
        trainingSystem = Core.AddSystem<TrainingSystem>();
        bGCanvasSystem = Core.AddSystem<BGCanvasSystem>();
        #endregion

        // When a boss appears, this handler switches to BGM03 and the boss panel. The matching
        // BossPkEnd handler reverses it with BGM01 and the character screen.
        observerEvent.BossAppear.Register(() =>
        {
            this.bossAppear = true;
            GameManager.GetInstance().SetUtageTrainingLevel();
            Singleton<AudioController>.Instance.OnPlayClip("BGM03");
            this.OpenUI(UIState.eBossAppearUI);
        });

        observerEvent.BossPkEnd.Register(() =>
        {
            this.bossAppear = false;
            Singleton<AudioController>.Instance.OnPlayClip("BGM01");
            this.OpenUI(UIState.eCharacterUI);
        });

        // Refreshes both the regular and the boss customer presets after a level change.
        observerEvent.PlayerLevelUp.Register(() => //玩家升級時
        {
            Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();
            Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
        });

        observerEvent.ShowShopUI.Register(() =>
        {
            this.OpenUI(UIState.eShopUI);
        });

        this.OpenUI(UIState.eCharacterUI);
        Core.GetUI<CharacterUI>().CurrentClerk.Skill.Launch();

        // Boss presets are built before regular ones, and then the previously saved customer IDs
        // are reloaded.
        Core.GetSystem<CustomerSystem>().UpdateBossCustomerPresets();
        Core.GetSystem<CustomerSystem>().UpdateCustomerPresets();

        Core.GetSystem<CustomerSystem>().LoadPreviousCustomerIDsData();

        //第一次進入遊戲時
        if (!GameManager.GetInstance().IsAddedOffLineCustomers)
        {
            // Customers are added before SaveOffLineDateTime stamps the offline time with the
            // current time, so the add runs while the earlier stored time is still in place. The
            // GameManager flag stops this block from running again.
            Core.GetSystem<TimeSystem>().AddOffLineAccumulatingCustomers(); //增加離線貓咪
            GameManager.GetInstance().IsAddedOffLineCustomers = true;
            GameManager.GetInstance().SaveSystem.playerData.SaveOffLineDateTime();
        }

        Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        Singleton<AudioController>.Instance.OnPlayClip(bgm);
        Core.GetUI<TopUI>().UpdateTicketDisplay();

        nowConnectionNetwork = this.CheckNetwork();

        Core.GetUI<AchievementUI>().CheckAchievementItemAllReceived(); //再次確認獎勵結算

        galleryUI.SetGalleryLabel(GalleryLabel.Customer);

        GameManager.GetInstance().SaveSystem.SavePreviousLoginTime();

    }

    /// <summary>
    /// 開啟遊戲UI系統
    /// </summary>
    /// <param name="SetUIID">指定UI ID</param>
    public void OpenUI(UIState SetUIID)
    {
        // Example: with the shop open, OpenUI(eShopUI) sets targetUI to eCharacterUI, hides the
        // shop and shows the character screen.
        UIState targetUI = SetUIID;

        if (nowSelectUI == SetUIID) //如果使用者選的一樣的UI
        {
            //回主介面
            targetUI = UIState.eCharacterUI;
        }

        // Before any panel has been shown, nowShowUI is null, so the first call skips hiding.
        if (nowShowUI != null)
        {
            nowShowUI.Hide(false);
        }
        //暫時的 解決怪事件
        clickObjectUI.SetActiveCanvasRoot(targetUI == UIState.eCharacterUI);

        // The click-object canvas root is active only when the target is the character screen.
        // Character, animation and boss panels fade without moving up, the PK panel does neither,
        // and the rest use both defaults. A state with no case, such as eNull, hides the current
        // panel and shows nothing, but it is still recorded.
        switch (targetUI)
        {
            case UIState.eCharacterUI:
                ShowUI(characterUI, true, false);
                break;
            case UIState.eAnimationUI:
                ShowUI(animationUI, true, false);
                break;
            case UIState.eClerkUI:
                ShowUI(clerkUI);
                break;
            case UIState.eDecorateUI:
                ShowUI(decorateUI);
                break;
            case UIState.eGalleryUI:
                ShowUI(galleryUI);
                break;
            case UIState.eOptionUI:
                ShowUI(optionUI);
                break;
            case UIState.ePersonalUI:
                ShowUI(personalUI);
                break;
            case UIState.eBossAppearUI:
                ShowUI(bossAppearUI, true, false);
                break;
            case UIState.eCustomerPKUI:
                ShowUI(customerPKUI, false, false);
                break;
            case UIState.eShopUI:
                ShowUI(shopUI);
                break;
            case UIState.eLottery:
                ShowUI(lotteryUI);
                break;
            case UIState.eAchievement:
                ShowUI(achievementUI);
                break;
        }

        nowSelectUI = targetUI; //記錄現正開啟UI再哪

        // Runs after nowSelectUI is updated, on every call, including calls that toggle back to
        // the character screen.
        Core.GetSystem<CustomerSystem>().CheckTapButtonIsActive();
        Core.GetUI<AchievementUI>().CheckLoginTime(CheckLoginMode.Online);

        // Creates an Easy Save backup on every call, after the new panel is shown.
        ES3.CreateBackup();
    }

    /// <summary>
    /// 顯示相應UI，如果沒指定效果，會播放預設效果
    /// </summary>
    /// <param name="IUI">IUserInterface 指標</param>
    /// <param name="fade">是否啟用淡入，預設為ture</param>
    /// <param name="moveUp">是否啟用往上，預設為ture</param>
    private void ShowUI(IUserInterface IUI, bool fade = true, bool moveUp = true)
    {
        // Show runs before nowShowUI is updated, so the next OpenUI hides exactly this panel.
        IUI.Show(fade, moveUp);
        nowShowUI = IUI;
    }

    protected void Update()
    {
        // Forwards the frame update to only seven panels; the other panels get no per-frame call
        // from here.
        characterUI.Update();

        bossAppearUI.Update();

        clickObjectUI.Update();

        animationUI.Update();

        personalUI.Update();

        lotteryUI.Update();

        galleryUI.Update();
    }

    /// <summary>
    /// 關閉現在開啟的UI介面
    /// </summary>
    public void HideNowUI()
    {
        // nowShowUI keeps the hidden panel, so the next OpenUI calls Hide on it again before
        // showing its target. With nowSelectUI set to eNull, opening any real panel next is never
        // treated as a repeat pick.
        nowShowUI.Hide(false);
        nowSelectUI = UIState.eNull;
    }

    public void StartBossPK(int setBossID)
    {
        // Boss IDs of zero or below are ignored. Otherwise the PK system starts and BossAppear
        // fires, and its handler sets bossAppear and opens the boss panel.
        if (setBossID <= 0)
        {
            return;
        }
        customerPKSystem.StartBossPK(setBossID);
        observerEvent.BossAppear.Notify();
    }

    public void AddCustomer()
    {
        CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
        // No customer is added once the current count reaches the offline cap from ClickObjectUI.
        // For example, with a cap of 10, a count of 10 adds nothing.
        if (customerSystem.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine)
        {
            customerSystem.AddRandomIDCustomer();
        }
    }

    /// <summary>
    /// 取得當前的UI選擇狀態
    /// </summary>
    /// <returns></returns>
    public UIState GetCurrentUIState()
    {
        return nowSelectUI;
    }

    /// <summary>
    /// 檢查網路是否連線
    /// </summary>
    /// <returns></returns>
    protected bool CheckNetwork()
    {
        // True for LAN or carrier data (1 or 2). NotReachable (0) and the -1 returned for unknown
        // reachability values both give false.
        return ConnectionStatus() > NotReachable;
    }

    /// <summary>
    /// 取得當前網路狀態編號
    /// </summary>
    /// <returns></returns>
    protected static int ConnectionStatus()
    {
        int status = NotReachable;
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                status = NotReachable;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                status = ReachableViaLocalAreaNetwork;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                status = ReachableViaCarrierDataNetwork;
                break;
            default:
                status = -1;
                break;
        }
        return status;
    }

    public void GetReward(RewardType reward, int count = 1)
    {
        // MiddleMoney and BigMoney add a fixed 100 and 300, and Exp_Small and Exp_Large a fixed 3
        // and 10, ignoring count, so GetReward(BigMoney, 5) adds 300. The other item types add
        // count. Only the money and experience rewards call a playerData save here, and unknown
        // types do nothing.
        switch (reward)
        {
            case RewardType.MiddleMoney:
                GameManager.GetInstance().SaveSystem.AddMoney(100);
                GameManager.GetInstance().SaveSystem.playerData.SaveMoney();
                break;
            case RewardType.BigMoney:
                GameManager.GetInstance().SaveSystem.AddMoney(300);
                GameManager.GetInstance().SaveSystem.playerData.SaveMoney();
                break;
            case RewardType.Kanban:
                GameManager.GetInstance().SaveSystem.AddKanban(count);
                break;
            case RewardType.Exp:
                GameManager.GetInstance().SaveSystem.AddExp(count);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;
            case RewardType.CoffeeBean:
                GameManager.GetInstance().SaveSystem.AddCoffeeBeans(count);
                break;
            case RewardType.Cake:
                GameManager.GetInstance().SaveSystem.AddCake(count);
                break;
            case RewardType.CatCoin:
                GameManager.GetInstance().SaveSystem.AddCatMoney(count);
                break;
            case RewardType.Exp_Small:
                GameManager.GetInstance().SaveSystem.AddExp(3);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;
            case RewardType.Exp_Large:
                GameManager.GetInstance().SaveSystem.AddExp(10);
                GameManager.GetInstance().SaveSystem.playerData.SaveExp();
                break;
            default:

                break;
        }
    }

    public void SetAnimationUIType(AnimationTypeUI setType)
    {
        // The type is set before the panel opens. If the animation panel is already selected,
        // OpenUI toggles back to the character screen instead.
        animationUI.SetAnimationType(setType);
        OpenUI(UIState.eAnimationUI);
    }

    public void PlayerSaveCreateBackup()
    {
        // Shows a confirmation dialog with SystemPreset text 86. The sound and the GameManager
        // backup run only from the confirm callback.
        this.OpenDialog2Msg(Preset<SystemPreset>.Find(86).text, () =>
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            GameManager.GetInstance().PlayerSaveCreateBackup();
        });
    }

    public void PlayerLoadBackup()
    {
        // Follows the same flow as PlayerSaveCreateBackup with text 87, and calls GameManager's
        // load-backup routine on confirm.
        this.OpenDialog2Msg(Preset<SystemPreset>.Find(87).text, () =>
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            GameManager.GetInstance().PlayerLoadBackup();
        });
    }
}
