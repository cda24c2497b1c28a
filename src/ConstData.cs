/*
 * Game-wide constants for level caps, resource paths, timers, customer spawning and movement,
 * clerk affection, lottery weights and store links. Tools reads CLERK_LOVE_EXP_TYPE to derive
 * clerk affection levels and progress. A few entries are static fields rather than const, so they
 * are fixed at type initialisation or, in one case, writable at run time.
 */
using UnityEngine;
using SolroVio;

/// <summary>
/// 此脚本用於儲存遊戲常量（公共變量）
/// </summary>
public class ConstData
{
    #region 等级

    public const int LEVEL_MAX = 20;                                                        //最大等級
    public const int CLERK_LOVE_LEVEL_MAX = 3;                                              //店員最大好感度
    
    public const int ITEM_COUNT_MAX = 999999;                                               //最大道具数量
    public const int MONEY_MAX = 99999999;                                                  //最大金额

    #endregion

    #region 路徑

    public const string BGM_PATH = "Audio/BGM/";                                            //BGM路徑
    public const string SE_PATH = "Audio/SE/";                                              //SE路徑
    /// <summary>
    /// Built at compile time from SE_PATH, so it resolves to "Audio/SE/SE04"; changing SE_PATH
    /// moves this path as well.
    /// </summary>
    public const string SYSTEM_SE_PATH = ConstData.SE_PATH + "SE04";                        //系統SE路徑

    /// <summary>
    /// This is a string.Format pattern, so level 7 renders as "Lv.7".
    /// </summary>
    public const string LEVEL_TEXT = "Lv.{0}";                                              //等級Text

    public const string PATH_JSON = "JSON/";
    public const string PATH_PREFAB = "Prefab/";
    public const string PATH_AUDIO = "Audio/";
    public const string BOSS_CG_PATH = "TalkScenario/Texture/Character/Boss/";

    #endregion

    #region 時間

    public const float AUTO_ADD_CUSTOMER_OFF_LINE_CYCLE_TIME = 60f;                                     //顧客以離線方式自動增加
    /// <summary>
    /// Each random interval range stores the lower bound in x and the upper bound in y; for
    /// customers that is 3 to 7.
    /// </summary>
    public static readonly Vector2 AUTO_ADD_CUSTOMER_RANDOM_CYCLE_TIME = new Vector2(3, 7);             //顧客隨機增加的時間

    public static readonly Vector2 AUTO_ADD_SHIBAINU_RANDOM_CYCLE_TIME = new Vector2(60, 150);          //柴犬隨機增加的時間
    public static readonly Vector2 AUTO_ADD_ADS_RANDOM_CYCLE_TIME = new Vector2(50, 90);                //廣告看板隨機增加的時間
    public static readonly Vector2 AUTO_ADD_CARTON_RANDOM_CYCLE_TIME = new Vector2(40, 120);            //紙箱隨機增加的時間

    public const float CARTON_DURATION = 10f;      //紙箱持續時間
    public const float SHIBAINU_DURATION = 20f;     //柴犬持續時間
    public const float ADS_DURATION = 8f;           //廣告看板持續時間
    public const float ADS_NO_CLICK_DURATION = 20f; //廣告看板 20秒沒有被點擊 自動消失
    public const float KANBAN_DURATION = 15f;       //請客看板持續時間
    public const float KANBAN_ADD_CUS_DURATION = 0.25f;    //招財看板一秒加幾隻客人

    /// <summary>
    /// Unlike its neighbours, this is a plain static field rather than const or readonly, so any
    /// code can change it at run time.
    /// </summary>
    public static float CHARACTER_FRAME_DISPLAY_TIME = 2f;                                              //顧客邊框(PK_UI)出現時間

    #endregion

    public const float CUSTOMER_MOVE_SPEED = 2f;                                            //顧客移动速度

    public const int ON_CLICK_COUNT_CARTON = 10;                                            //連點紙箱需要的點擊次數
    public const int CARTON_OPEN_CUSTOMER_COUNT = 5;                                        //紙箱出現後增加的客人數

    public const int AUTO_ADD_OFF_LINE_MAX_CUSTOMER_COUNT = 20;                             //最大離線自動增加顧客數量
    public const int ADD_CUSTOMER_BUTTON_CLICK_COUNT = 10;                                  //增加一個顧客需要的點擊次數

    public const int BOSS_APPEAR_COUNT = 35;                                                //老板登场需要的客人数

    public const int AUTO_ADD_ON_LINE_MAX_CUSTOMER_COUNT = 15;

    public static readonly Vector3 CUSTOMER_SPAWN_POSITION = new Vector3(0f, 140f, 0f);     //顧客生成 Y 軸座標
    /// <summary>
    /// The X bounds run from -300 to 300, but the Y bounds below are written larger-first (100,
    /// -310). Code reading them must not assume x &lt;= y.
    /// </summary>
    public static readonly Vector2 CUSTOMER_MOVE_RANGE_X = new Vector2(-300f, 300f);        //顧客移動範圍 X 軸最大值與最小值
    public static readonly Vector2 CUSTOMER_MOVE_RANGE_Y = new Vector2(100f, -310f);        //顧客移動範圍 Y 軸最大值與最小值
    public static readonly Vector2 CUSTOMER_RANDOM_IDLE_TIME = new Vector2(1f, 5f);         //顧客隨機待機時間

    /// <summary>
    /// These six "HH:MM~HH:MM" windows cover the whole day at minute resolution. The "22:01~01:00"
    /// entry crosses midnight, which is the wrapped case Tools.IsInTime handles when start is later
    /// than end.
    /// </summary>
    public static readonly string[] TIME_INTERVAL = new string[]{"07:01~11:00",
                                                                 "11:01~13:00",
                                                                 "13:01~18:00",
                                                                 "18:01~22:00",
                                                                 "22:01~01:00",
                                                                 "01:01~07:00"
                                                                };

    /// <summary>
    /// These trigger names must match the trigger parameters defined on the animator controllers
    /// they are sent to.
    /// </summary>
    public const string ANIM_TRIGGER_WALK = "Walk";                                         //角色動畫:走路
    public const string ANIM_TRIGGER_LEAVE = "Leave";                                       //角色動畫:離開
    public const string ANIM_TRIGGER_SHAKE = "Shake";                                       //角色動畫:搖晃

    public const string WRAP = "\n";                                                        //換行符號

    public const string MESSAGE_WINDOW_BATTLE = "MessageWindowBattle";                      //對話框Sprite路徑(Battle)
    public const string MESSAGE_WINDOW = "MessageWindow";                                   //對話框Sprite路徑(AVG)

    #region 店員

    public const int APOLOGIZE_MAX = 99;                                                    //最大程度的歉意

    /// <summary>
    /// Cumulative thresholds read by Tools.UpdateLoveData. Exp 100 reaches level 1 and 500 reaches
    /// level 2. Because the last two entries are equal, exp 1000 matches index 3 first and yields
    /// level 4.
    /// </summary>
    public static readonly int[] CLERK_LOVE_EXP_TYPE = new int[4] { 100, 500, 1000, 1000 }; //每段愛情度需要的經驗值
    #endregion
    /// <summary>
    /// Five weights that sum to 100.
    /// </summary>
    public static readonly int[] LOTTERY_REWARD_CHANCE = { 50, 20, 15, 10, 5};              //大轉盤機率

    #region 抽奖

    public const double LOTTERY_TICKET_TIME = 300; //5*60
    #endregion

    public const int TRAINING_SPEEDUP_MONEY_PERCENTAGE = 100;//修改訓練秒數費用

    #region
    public const string COMMENT_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.catcafeplus";
    public const string COMMENT_URL_IOS = "https://itunes.apple.com/app/idYOUR_APP_ID";
    public const string COMMENT_URL_FB = "https://www.facebook.com/examplegamestudio/";
    #endregion
}
