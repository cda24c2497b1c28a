/*
 * Turns game milestones into Firebase Analytics events: player and training level thresholds,
 * clerk, outfit and shop purchases, link clicks, tutorial completions and ad views. Every public
 * helper builds an event name and one parameter name/value pair, then passes them to
 * AnalyticsEvent. AnalyticsEvent is the only place that calls FirebaseAnalytics.LogEvent. The
 * level-based helpers log only at fixed thresholds and do nothing for any other level. The class
 * keeps no state, and its empty constructor is not needed to call the static helpers.
 */
using UnityEngine;

using Firebase.Analytics;


public class CatCafeAnalytics  {
	
        /// <summary>
        /// These prefixes are shared by the purchase and click helpers. BuyClerkEvent and
        /// BuyShopItemEvent both use BUY_MSG, so a clerk and a shop item with the same name produce
        /// identical event names.
        /// </summary>
        const string BUY_MSG = "購買";
        const string BUY_CLOTH_MSG = "購買服裝";
        const string LINK_MSG = "點擊";
         
    public CatCafeAnalytics()
    {
        
    }

    /// <summary>
    /// Logs only when Level is exactly 3, 5, 10, 13 or 15. A jump past a threshold, such as going
    /// from 4 straight to 6, logs nothing for 5.
    /// </summary>
    public static void LevelUpEvent(int Level)
    {
        switch( Level)
        {
            case 3:
            {
                AnalyticsEvent("等級上升_到達等級3", "到達等級3_Event", "User to Level 3");
                break;
            }
            case 5:
            {
                AnalyticsEvent("等級上升_到達等級5", "到達等級5_Event", "User to Level 5");
                break;
            }
            case 10:
            {
                AnalyticsEvent("等級上升_到達等級10", "到達等級10_Event", "User to Level 10");
                break;
            }
            case 13:
            {
                AnalyticsEvent("等級上升_到達等級13", "到達等級13_Event", "User to Level 13");
                break;
            }
            case 15:
            {
                AnalyticsEvent("等級上升_到達等級15", "到達等級15_Event", "User to Level 15");
                break;
            }
            default:
            {
                break;
            }

        }

    }

    /// <summary>
    /// Uses the same exact-match pattern but only with thresholds 3, 5 and 10. TrainingIntEvent
    /// below mirrors it for the other training stat.
    /// </summary>
    public static void TrainingHpEvent(int Level)
    {
        switch (Level)
        {
            case 3:
                {
                    AnalyticsEvent("訓練事件_武力Level3", "武力Level_3_Event", "User 武力 Level3");
                    break;
                }
            case 5:
                {
                    AnalyticsEvent("訓練事件_武力Level5", "武力Level_5_Event", "User 武力 Level5");
                    break;
                }
            case 10:
                {
                    AnalyticsEvent("訓練事件_武力Level10", "武力Level_10_Event", "User 武力 Level10");
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    public static void TrainingIntEvent(int Level)
    {
        switch (Level)
        {
            case 3:
                {
                    AnalyticsEvent("訓練事件_口才Level3", "口才Level_3_Event", "User 口才 Level3");
                    break;
                }
            case 5:
                {
                    AnalyticsEvent("訓練事件_口才Level5", "口才Level_5_Event", "User 口才 Level5");
                    break;
                }
            case 10:
                {
                    AnalyticsEvent("訓練事件_口才Level10", "口才Level_10_Event", "User 口才 Level10");
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// The clerk name is appended to the prefix for both the event name and the parameter name, so
    /// each clerk gets its own event. A name of "X" yields BUY_MSG + "X" for both.
    /// </summary>
    public static void BuyClerkEvent(string ClerkName)
    {
        
        AnalyticsEvent(BUY_MSG + ClerkName, BUY_MSG + ClerkName, "User Buy " + ClerkName);

    }
    public static void BuyClerkClothesEvent(string ClerkName)
    {
        
        AnalyticsEvent(BUY_CLOTH_MSG + ClerkName, BUY_CLOTH_MSG + ClerkName, "User Buy 服裝" + ClerkName);

    }
    /// <summary>
    /// The parameter value is "User Click" followed directly by linkName, with no separating space.
    /// </summary>
    public static void ClickLinkEvent(string linkName)
    {

        AnalyticsEvent(LINK_MSG + linkName, LINK_MSG + linkName, "User Click" + linkName);

    }

    /// <summary>
    /// Help1Event and Help2Event log fixed tutorial-completion events and take no arguments.
    /// </summary>
    public static void Help1Event()
    {
        AnalyticsEvent("教學事件1", "教學事件1結束_Event", "教學事件1結束_Event");
    }


    public static void Help2Event()
    {
        AnalyticsEvent("教學事件2", "教學事件2結束_Event", "教學事件2結束_Event");
    }



    /// <summary>
    /// Each of the three ad helpers logs one fixed event whose parameter name and value are the
    /// same string.
    /// </summary>
    public static void AdmobEvent()
    {
        AnalyticsEvent("柴犬廣告事件", "柴犬廣告事件_Event", "柴犬廣告事件_Event");
    }

    public static void Admob2Event()
    {
        AnalyticsEvent("貓廣告事件", "貓廣告事件_Event", "貓廣告事件_Event");
    }

    public static void Admob3Event()
    {
        AnalyticsEvent("訓練廣告事件", "訓練廣告事件_Event", "訓練廣告事件_Event");
    }

    public static void BuyShopItemEvent(string shopName)
    {
        AnalyticsEvent(BUY_MSG + shopName, BUY_MSG + shopName, "User Buy 道具" + shopName);
    }


    /// <summary>
    /// Logs a constant event name with a constant parameter pair.
    /// </summary>
    public static void TestEvent()
    {

        AnalyticsEvent("測試事件", "測試parameterName", "測試parameterValue");

    }


    /// <summary>
    /// Names are passed to Firebase unchanged, so any naming rules Firebase enforces apply to the
    /// strings built by the helpers above.
    /// </summary>
    public static void AnalyticsEvent(string eventName, string parameterName, string parameterValue) 
     {
          
            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
     }

        
}
