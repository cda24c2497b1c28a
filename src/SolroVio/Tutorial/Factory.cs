/*
 * Builds game-side objects and values from presets and the saved game state: pooled customer
 * objects, clerks, sprites loaded from Resources, reward display names, decoration unlock checks,
 * achievement checkers and clerk skills. Nearly every method reads global singletons such as the
 * GameManager save system or Core, so their results depend on whatever state those hold at call
 * time. The checkers and skills wrap closures that read save data or change UI and system values
 * each time they run, not when they are created. Lookups that find nothing generally end in null
 * or in a condition treated as met, rather than in an exception.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 工廠類。
/// 隨用戶的操作與關卡的進度，產生相關晉用的值。
/// </summary>
namespace SolroVio.Tutorial
{
    public class Factory
    {
        private static TaskCheck taskCheckLogin = null;

        private static TaskCheck taskCheckClick = null;

        private static TaskCheck taskCheckDefeat = null;

        private static System.Action taskPower;

        private static System.Action taskEloquence;

        private static System.Action taskApologize;

        private static System.Action taskCustomerCollection;

        private static System.Action taskBossCollection;

        private static System.Action taskClerkCollection;

        private static System.Action taskDecorationCollection;

        private static System.Action taskExploreEasterEgg;

        private static System.Action taskCareForUs;

        #region 其他

        public Factory()
        {
        }

        /// <summary>
        /// 創建顧客。
        /// </summary>
        /// <param name="id">要創建的顧客編號。</param>
        /// <returns>顧客。</returns>
        public Customer CreateCustomer(int id)
        {
            // An id of 0 returns null before any lookup; callers get null here, for an unknown
            // preset, and for a preset with no matching prefab.
            if (id == 0)
            {
                return null;
            }

            CustomerSystem customerSystem = Core.GetSystem<CustomerSystem>();
            CustomerPreset preset = Preset<CustomerPreset>.Find(id);

            if (preset == null)
            {
                return null;
            }

            // Prefabs are matched by GameObject name against the preset ID as text, so preset ID
            // 12 needs a prefab named "12"; the first match found is used.
            GameObject go_prefab = customerSystem.CustomerPrefabs.Find(x =>
            {
                return x.name.Equals(preset.ID.ToString());
            });

            // Unity's bool conversion makes this true for a missing or destroyed prefab, not only
            // a C# null.
            if (!go_prefab)
            {
                return null;
            }

            // Init GameObject
            GameObject go_customer = Singleton<ObjectPooler>.Instance.GetObjectFromPool(go_prefab);
            // The pooled instance is renamed to the preset ID, the same name its prefab is looked
            // up by.
            go_customer.name = preset.ID.ToString();
            go_customer.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            // The position is set after re-parenting, so the spawn point is local to the
            // click-object canvas root.
            go_customer.transform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            go_customer.transform.localRotation = Quaternion.identity;
            // InitScale reads the world y position, so it has to come after the parent and local
            // position are set.
            InitScale(go_customer);

            return new Customer(preset, go_customer, 1);
        }

        /// <summary>
        /// 取得裝潢之圖片。
        /// </summary>
        /// <param name="fileName">圖片檔名。</param>
        /// <returns>結果圖片。</returns>
        public Sprite GetDecorationSprite(string fileName)
        {
            string spritePath = string.Format("Art/Background/{0}", fileName);
            return Resources.Load<Sprite>(spritePath);
        }

        /// <summary>
        /// 獲取書記官。
        /// </summary>
        /// <returns>返回Clerk物件</returns>
        public Clerk GetClerk(int id)
        {
            ClerkPreset preset = Preset<ClerkPreset>.Find(id);
            return new Clerk(preset);
        }

        /// <summary>
        /// 調整顧客出場後的縮放比。
        /// </summary>
        /// <param name="customerObj">顧客物件。</param>
        private void InitScale(GameObject customerObj)
        {
            // Objects lower on screen get larger: world y 0 gives scale 1, y 2 gives 0.8, and y -3
            // gives 1.3.
            float ratio = 1 + (customerObj.transform.position.y * -0.1f);
            Vector3 scale = new Vector3(ratio, ratio);

            customerObj.transform.localScale = scale;
        }
        #endregion

        #region 裝潢

        /// <summary>
        /// 取得裝潢條件：等級。
        /// </summary>
        /// <param name="level">參數。</param>
        /// <returns>結果。</returns>
        public bool GetDecorationCondition_PlayerLevel(int level)
        {
            // 若參數為0者則無須檢查
            if (level == 0)
            {
                // A requirement of 0 always passes without reading the save data; otherwise the
                // saved player level must be at least the value, so 5 against level 4 fails.
                return true;
            }

            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level >= level;
        }

        /// <summary>
        /// 取得裝潢條件：體力。
        /// </summary>
        /// <param name="level">參數。</param>
        /// <returns>結果。</returns>
        public bool GetDecorationCondition_Physical(int level)
        {
            // 若參數為0者則無須檢查
            if (level == 0)
            {
                return true;
            }

            // The physical condition compares against the saved HPLevel.
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel >= level;
        }

        /// <summary>
        /// 取得裝潢條件：口才。
        /// </summary>
        /// <param name="level">參數。</param>
        /// <returns>結果。</returns>
        public bool GetDecorationCondition_Eloquence(int level)
        {
            // 若參數為0者則無須檢查
            if (level == 0)
            {
                return true;
            }

            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel >= level;
        }

        /// <summary>
        /// 取得裝潢條件：狡辯。
        /// </summary>
        /// <param name="level">參數。</param>
        /// <returns>結果。</returns>
        public bool GetDecorationCondition_Excuse(int level)
        {
            // 若參數為0者則無須檢查
            if (level == 0)
            {
                return true;
            }

            // The excuse condition compares against the saved ApologizeLevel.
            return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel >= level;
        }

        /// <summary>
        /// 取得裝潢條件：客訴數。
        /// </summary>
        /// <param name="clickCountData">參數。</param>
        /// <returns>結果。</returns>
        public bool GetDecorationCondition_ClickCount(string clickCountData)
        {
            // The data has the form "ID-Count", for example "3-50"; null or empty means no
            // requirement.
            if (string.IsNullOrEmpty(clickCountData))
            {
                return true;
            }

            string[] datas = clickCountData.Split('-');

            // ClickCountData[1] : ClickCountData ID
            int clickID = 0;
            string clickIDText = datas[0].Trim();
            // An ID that does not parse makes the condition count as met rather than failing.
            if (!int.TryParse(clickIDText, out clickID))
            {
                return true;
            }

            // ClickCountData[2] : ClickCount
            int clickCount = 0;
            string clickCountText = datas[1].Trim();
            // A count that does not parse is also treated as met.
            if (!int.TryParse(clickCountText, out clickCount))
            {
                return true;
            }

            // 把目前處理中的id從 1 繼續看做 0
            int clickIndex = clickID - 1;

            ClickCountData clickData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData[clickIndex];
            return clickData.ClickCount >= clickCount;
        }

        #endregion

        #region 成就

        /// <summary>
        /// 根據不同的任務種類 返還不同的檢查器
        /// </summary>
        /// <param name="task">任務</param>
        /// <param name="comparison">比較值，用於檢查任務是否完成，用於比較大於等於的關係</param>
        /// <returns></returns>
        public TaskCheck GetTaskCheck(AchievementTask task, int comparison = 0)
        {
            // Each branch returns a fresh TaskCheck whose predicate reads the save data when it is
            // evaluated, so one checker can be polled repeatedly and follows progress; comparison
            // is captured and used as a "greater than or equal" threshold.
            switch (task)
            {
                case AchievementTask.Login:
                    return new TaskCheck(() =>
                    {
                        // Login passes once the saved cumulative login days reach the threshold.
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.CumulativeLoginDays >= comparison;
                    });

                case AchievementTask.Click:
                    // Click sums ClickCount over every entry: counts 3, 0 and 5 give 8, which
                    // meets a comparison of 8.
                    return new TaskCheck(() =>
                    {
                        // 全部客訴的加總數量
                        int totalProcessed = 0;

                        // 遍歷每一筆客訴的資料
                        ClickCountData[] clData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData;
                        for (int i = 0; i < clData.Length; i++)
                        {
                            // 加總每一種客訴的數量
                            totalProcessed += clData[i].ClickCount;
                        }

                        return totalProcessed >= comparison;
                    });

                case AchievementTask.Defeat:
                    // Defeat sums DefeatCount over all entries in the same way as Click.
                    return new TaskCheck(() =>
                    {
                        // 全部boss击破的加總數量
                        int totalDefeat = 0;

                        // 遍歷每一筆boss击破的資料
                        DefeatCountData[] dfData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;

                        for (int i = 0; i < dfData.Length; i++)
                        {
                            // 加總每一種boss击破的數量
                            totalDefeat += dfData[i].DefeatCount;
                        }

                        return totalDefeat >= comparison;
                    });

                case AchievementTask.Power:
                    return new TaskCheck(() =>
                    {
                        // Power, Eloquence and Apologize each compare one saved player level
                        // directly against the threshold.
                        int power = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.HPLevel;
                        return power >= comparison;
                    });

                case AchievementTask.Eloquence:
                    return new TaskCheck(() =>
                    {
                        int eloquence = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.EloquenceLevel;
                        return eloquence >= comparison;
                    });

                case AchievementTask.Apologize:
                    return new TaskCheck(() =>
                    {
                        int apologize = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.ApologizeLevel;
                        return apologize >= comparison;
                    });

                case AchievementTask.CustomerCollection:
                    // CustomerCollection counts entries with a non-zero ClickCount, not the clicks
                    // themselves: counts 3, 0 and 5 give 2, so a comparison of 3 fails.
                    return new TaskCheck(() =>
                    {
                        // 已遇到過顧客的加總數量
                        int totalEncountered = 0;

                        // 遍歷每一個ClickCountData的資訊
                        ClickCountData[] clData = MonoInstance<GameManager>.GetInstance().SaveSystem.ClickCountData;
                        for (int i = 0; i < clData.Length; i++)
                        {
                            // 若之前就有遇到過（Click數量不為0）則數量增加
                            totalEncountered += (clData[i].ClickCount != 0) ? 1 : 0;
                        }

                        return totalEncountered >= comparison;
                    });

                case AchievementTask.ClerkCollection:
                    // ClerkCollection counts saved clerk entries whose HasClerk flag is set.
                    return new TaskCheck(() =>
                    {
                        // 已遇到過書記官的加總數量
                        int totalEncountered = 0;

                        // 遍歷每一個ClerksData的資訊
                        ClerksData[] clData = MonoInstance<GameManager>.GetInstance().SaveSystem.clerksData;
                        for (int i = 0; i < clData.Length; i++)
                        {
                            // 若之前就有遇到過（HasClerk）則數量增加
                            totalEncountered += (clData[i].HasClerk) ? 1 : 0;
                        }

                        return totalEncountered >= comparison;
                    });

                case AchievementTask.BossCollection:
                    // BossCollection counts entries with a non-zero DefeatCount.
                    return new TaskCheck(() =>
                    {
                        // 已遇到過boss的加總數量
                        int totalEncountered = 0;

                        // 遍歷每一個DefeatCountData的資訊
                        DefeatCountData[] dfData = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;
                        for (int i = 0; i < dfData.Length; i++)
                        {
                            // 若之前就有遇到過（DefeatCount數量不為0）則數量增加
                            totalEncountered += (dfData[i].DefeatCount != 0) ? 1 : 0;
                        }

                        return totalEncountered >= comparison;
                    });

                case AchievementTask.DecorationCollection:
                    // DecorationCollection counts saved decorations whose IsHas flag is set.
                    return new TaskCheck(() =>
                    {
                        // 已收集到裝潢的加總數量
                        int totalObtained = 0;

                        // 遍歷每一個DecorationData的資訊
                        DecorationData[] deData = MonoInstance<GameManager>.GetInstance().SaveSystem.DecorationData;
                        for (int i = 0; i < deData.Length; i++)
                        {
                            // 若之前就有收集到（IsHas）則數量增加
                            totalObtained += (deData[i].IsHas) ? 1 : 0;
                        }

                        return totalObtained >= comparison;
                    });

                case AchievementTask.ExploreEasterEgg:
                    // The easter egg and care tasks ignore comparison and return the saved flag as
                    // is.
                    return new TaskCheck(delegate ()
                    {
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsExploredEasterEgg;
                    });

                case AchievementTask.CareForUs:
                    return new TaskCheck(delegate ()
                    {
                        return MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsCaredForUs;
                    });

                default:
                    // Any other task gets a checker that never completes.
                    return new TaskCheck(delegate ()
                    {
                        return false;
                    });
            }
        }

        #endregion

        #region 抽獎
        /// <summary>
        /// Maps a reward to a sprite file under the shop art folder; an unlisted reward returns
        /// null before the image is touched.
        /// </summary>
        public Sprite GetRewardSprite(RewardType reward, Image image)
        {
            string fileName = "";
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    fileName = "Coin_Medium";
                    break;
                case RewardType.BigMoney:
                    fileName = "Coin_Big";
                    break;
                case RewardType.Cake:
                    fileName = "goods_03";
                    break;
                case RewardType.CatCoin:
                    // Only the CatCoin and Exp cases dereference image, resizing it to 38x38 and
                    // 78x78; every other case leaves the image alone.
                    image.rectTransform.sizeDelta = new Vector2(38, 38);
                    fileName = "money";
                    break;
                case RewardType.CoffeeBean:
                    fileName = "goods_02";
                    break;
                case RewardType.Exp:
                    image.rectTransform.sizeDelta = new Vector2(78, 78);
                    fileName = "EXP";
                    break;
                case RewardType.Kanban:
                    fileName = "goods_01";
                    break;
                case RewardType.Exp_Large:
                    fileName = "Exp_Large";
                    break;
                case RewardType.Exp_Small:
                    fileName = "Exp_Small";
                    break;
                default:
                    return null;
            }

            string spritePath = string.Format("Art/UI/BaseUI/006_Shop/{0}", fileName);
            // Resources.Load returns null when no sprite exists at the built path.
            return Resources.Load<Sprite>(spritePath);
        }

        /// <summary>
        /// Gives fixed text for coins, experience and cat coins, takes item preset names 1 to 3 for
        /// Kanban, CoffeeBean and Cake, and falls back to the enum name, so RewardType.Null gives
        /// "Null".
        /// </summary>
        public string GetRewardName(RewardType reward)
        {
            string name;
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    name = "銀幣(中)";
                    break;

                case RewardType.BigMoney:
                    name = "銀幣(大)";
                    break;

                case RewardType.Kanban:
                    name = Preset<ItemPreset>.Find(1).name;
                    break;

                case RewardType.Exp:
                    name = "經驗值";
                    break;

                case RewardType.CoffeeBean:
                    name = Preset<ItemPreset>.Find(2).name;
                    break;

                case RewardType.Cake:
                    name = Preset<ItemPreset>.Find(3).name;
                    break;

                case RewardType.CatCoin:
                    name = "貓幣";
                    break;

                case RewardType.Exp_Small:
                    name = "Exp*3";
                    break;

                case RewardType.Exp_Large:
                    name = "Exp*10";
                    break;

                default:
                    name = reward.ToString();
                    break;
            }
            return name;
        }
        #endregion

        #region 技能

        /// <summary>
        /// 取得書記官技能。
        /// </summary>
        /// <param name="type">書記官技能種類。</param>
        /// <param name="args">技能參數。</param>
        /// <returns></returns>
        public Skill GetClerkSkill(ClerkSkillType type, params int[] args)
        {
            // Each case pairs an enable action that adds args to the current value with a disable
            // action that resets it to a fixed default rather than subtracting. Enabling twice
            // stacks the bonus, and disabling clears every stacked bonus at once.
            Action enableSkill;
            Action disableSkill;
            switch (type)
            {
                case ClerkSkillType.OffLineCustomer:
                    enableSkill = delegate ()
                    {
                        // args is captured, so args[0] is read only when the action runs; this and
                        // most other cases need at least one argument.
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine += args[0];
                    };

                    disableSkill = delegate ()
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine = ConstData.AUTO_ADD_OFF_LINE_MAX_CUSTOMER_COUNT;
                    };
                    break;

                case ClerkSkillType.ClickAddCustomer:
                    enableSkill = delegate ()
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount += args[0];
                    };

                    disableSkill = delegate ()
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount = ConstData.ADD_CUSTOMER_BUTTON_CLICK_COUNT;
                    };
                    break;

                case ClerkSkillType.CartonAppear:
                    enableSkill = delegate ()
                    {
                        // CartonAppear reads two arguments, args[0] and args[1], passed as a pair
                        // to the time system.
                        Core.GetSystem<TimeSystem>().AddCartonRandomCycleTime(args[0], args[1]);
                    };

                    disableSkill = delegate ()
                    {
                        Core.GetSystem<TimeSystem>().SetCartonRandomCycleTime(ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.y);
                    };
                    break;

                case ClerkSkillType.BossAppear:
                    enableSkill = delegate ()
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount += args[0];
                        // The boss click count is refreshed after each change, in both the enable
                        // and disable actions.
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();
                    };

                    disableSkill = delegate ()
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount = ConstData.BOSS_APPEAR_COUNT;
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();
                    };
                    break;

                case ClerkSkillType.EloquenceAttack:
                    enableSkill = delegate ()
                    {
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff += args[0];
                    };

                    disableSkill = delegate ()
                    {
                        // Disabling resets the eloquence attack buff to 0 instead of to a
                        // constant.
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff = 0;
                    };
                    break;

                case ClerkSkillType.OnLineCustomer:
                    enableSkill = delegate ()
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine += args[0];
                    };

                    disableSkill = delegate ()
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine = ConstData.AUTO_ADD_ON_LINE_MAX_CUSTOMER_COUNT;
                    };
                    break;
                default:
                    // An unknown skill type gets actions that do nothing, so the returned Skill is
                    // still safe to enable and disable.
                    enableSkill = delegate ()
                    {
                    };

                    disableSkill = delegate ()
                    {
                    };
                    break;
            }

            return new Skill(enableSkill, disableSkill);
        }
        #endregion
    }
}
