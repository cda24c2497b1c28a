/*
 * Builds game-side objects and callbacks from enum values and preset ids, and reads shared state
 * through Core, the Preset lookups and the GameManager save system at call time. Each clerk skill
 * comes back as a pair of closures. One adds the skill's args to a live UI or system value, and
 * the other overwrites that value with a ConstData default. Customers are taken from the
 * ObjectPooler by matching a prefab name to the preset ID, then placed and scaled on the
 * click-object canvas. Decoration conditions and achievement TaskCheck delegates compare saved
 * progress against a threshold, and reward helpers map a RewardType to a shop sprite and a display
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolroVio
{
    /// <summary>
    /// Holds no fields, so every result depends only on the arguments and on whatever Core, Preset
    /// and GameManager hold when a method or returned closure runs.
    /// </summary>
    public class Factory
    {
        #region Skill
        /// <summary>
        /// The closures capture args and index it only when invoked. CartonAppear reads args[0] and
        /// args[1], and the other listed types read args[0]. A short array therefore fails at use
        /// time, not when the Skill is built.
        /// </summary>
        public Skill GetClerkSkill(ClerkSkillType type, params int[] args)
        {
            System.Action onUsed;
            System.Action onUnUsed;
            switch (type)
            {
                // Undo resets to the default and does not subtract. With two skills of args 2 and
                // 3 used, the maximum is default+5, and undoing either one drops it back to the
                // default, losing the other's bonus too.
                case ClerkSkillType.OffLineCustomer:
                    onUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine += args[0];
                    };
                    onUnUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OffLine = ConstData.AUTO_ADD_OFF_LINE_MAX_CUSTOMER_COUNT;
                    };
                    break;
                case ClerkSkillType.ClickAddCustomer:
                    onUsed = () =>
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount += args[0];
                    };
                    onUnUsed = () =>
                    {
                        Core.GetUI<BottomUI>().ButtonClickCount = ConstData.ADD_CUSTOMER_BUTTON_CLICK_COUNT;
                    };
                    break;
                case ClerkSkillType.CartonAppear:
                    onUsed = () =>
                    {
                        // Both args go to AddCartonRandomCycleTime. Undo restores the x and y of
                        // the ConstData vector as the two bounds.
                        Core.GetSystem<TimeSystem>().AddCartonRandomCycleTime(args[0],args[1]);
                    };
                    onUnUsed = () =>
                    {
                        Core.GetSystem<TimeSystem>().SetCartonRandomCycleTime(ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.x, ConstData.AUTO_ADD_CARTON_RANDOM_CYCLE_TIME.y);
                    };
                    break;
                case ClerkSkillType.BossAppear:
                    onUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount += args[0];
                        // The new threshold has no effect on the running count until it is
                        // refreshed, so both using and undoing refresh it.
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();
                    };
                    onUnUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().BossAppearClickCount = ConstData.BOSS_APPEAR_COUNT;
                        Core.GetUI<ClickObjectUI>().RefreshBossClickCount();
                    };
                    break;
                case ClerkSkillType.EloquenceAttack:
                    onUsed = () =>
                    {
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff += args[0];
                    };
                    onUnUsed = () =>
                    {
                        // Undo treats 0 as the no-skill baseline for the buff rather than a
                        // ConstData value.
                        Core.GetSystem<TrainingSystem>().EloquenceAtkBuff = 0;
                    };
                    break;
                case ClerkSkillType.OnLineCustomer:
                    onUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine += args[0];
                    };
                    onUnUsed = () =>
                    {
                        Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine = ConstData.AUTO_ADD_ON_LINE_MAX_CUSTOMER_COUNT;
                    };
                    break;
                // Types not listed get no-op actions, so a Skill is still returned and using or
                // undoing it changes nothing.
                default:
                    onUsed = () => { };
                    onUnUsed = () => { };
                    break;
            }
            return new Skill(onUsed, onUnUsed);
        }
        /// <summary>
        /// Icons are loaded by the enum member's name from this folder, except EloquenceAttack and
        /// any unlisted type, which share one fixed file name. Resources.Load returns null when no
        /// sprite exists at the path.
        /// </summary>
        public Sprite GetClerkSkillSprite(ClerkSkillType type)
        {
            string path = "Art/UI/BaseUI/004_Clerk/SkillIcon";
            switch (type)
            {
                case ClerkSkillType.OnLineCustomer:
                    return Resources.Load<Sprite>($"{path}/{nameof(ClerkSkillType.OnLineCustomer)}");
                case ClerkSkillType.OffLineCustomer:
                    return Resources.Load<Sprite>($"{path}/{nameof(ClerkSkillType.OffLineCustomer)}");
                case ClerkSkillType.ClickAddCustomer:
                    return Resources.Load<Sprite>($"{path}/{nameof(ClerkSkillType.ClickAddCustomer)}");
                case ClerkSkillType.CartonAppear:
                    return Resources.Load<Sprite>($"{path}/{nameof(ClerkSkillType.CartonAppear)}");
                case ClerkSkillType.BossAppear:
                    return Resources.Load<Sprite>($"{path}/{nameof(ClerkSkillType.BossAppear)}");
                case ClerkSkillType.EloquenceAttack:
                    return Resources.Load<Sprite>($"{path}/004_05");
                default:
                    return Resources.Load<Sprite>($"{path}/004_05");
            }
        }
        #endregion

        #region Create Method
        /// <summary>
        /// Returns null for id 0, for an id with no preset, or when no prefab is named exactly the
        /// preset ID as text. For example, id 12 needs a prefab named "12".
        /// </summary>
        public Customer CreateCustomer(int id)
        {
            if (id == 0)
                return null;

            var system = Core.GetSystem<CustomerSystem>();
            var preset = Preset<CustomerPreset>.Find(id);
            if (preset == null)
                return null;
            GameObject customerPrefab = system.CustomerPrefabs.Find(x =>
            {
                return x.name.Equals(preset.ID.ToString());
            });

            if (!customerPrefab)
                return null;

            // A pooled object may be a reused instance, so its name, parent, position, rotation
            // and scale are all set here before it is wrapped in a Customer.
            GameObject customerObj = Singleton<ObjectPooler>.Instance.GetObjectFromPool(customerPrefab);
            customerObj.name = preset.ID.ToString();
            customerObj.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            customerObj.transform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            customerObj.transform.localRotation = Quaternion.identity;
            // InitScale reads the world position, so it must run after the parent and local
            // position are set above.
            InitScale(customerObj);
            return new Customer(preset, customerObj, 1);
        }
        public Sprite GetDecorationSprite(string fileName)
        {
            string path = $"Art/Background/{fileName}";
            return Resources.Load<Sprite>(path);
        }
        public Clerk GetClerk(int id)
        {
            var preset = Preset<ClerkPreset>.Find(id);
            return new Clerk(preset);
        }
        #endregion

        #region Private Method
        void InitScale(GameObject customerObj)
        {
            // Objects lower on screen get larger. For example, a world y of 2 gives a rate of 1 -
            // 0.2 = 0.8, and a y of -1 gives 1.1.
            float rate = 1 + customerObj.transform.position.y * -0.1f;
            Vector3 targetScale = new Vector3(rate, rate);
            customerObj.transform.localScale = targetScale;
        }
        #endregion

        #region Decoration Limit
        /// <summary>
        /// A required level of 0 means no requirement. Otherwise the saved player level must be at
        /// least the given one, and the three checks that follow use the same rule on their own
        /// saved level.
        /// </summary>
        public bool GetDecorationCondition_PlayerLevel(int level)
        {
            if (level == 0)
                return true;

            int playerLevel = GameManager.GetInstance().SaveSystem.playerData.Level;
            return playerLevel >= level;
        }
        public bool GetDecorationCondition_Physical(int level)
        {
            if (level == 0)
                return true;
            int physicalLevel = GameManager.GetInstance().SaveSystem.playerData.HPLevel;

            return physicalLevel >= level;
        }
        public bool GetDecorationCondition_Eloquence(int level)
        {
            if (level == 0)
                return true;
            int eloquenceLevel = GameManager.GetInstance().SaveSystem.playerData.EloquenceLevel;

            return eloquenceLevel >= level;
        }
        public bool GetDecorationCondition_Excuse(int level)
        {
            if (level == 0)
                return true;

            int excuseLevel = GameManager.GetInstance().SaveSystem.playerData.ApologizeLevel;
            return excuseLevel >= level;
        }
        /// <summary>
        /// Expects "scene-count", for example "2-50". Scene 2 maps to index 1 of ClickCountData,
        /// and the check passes when that entry's ClickCount is at least 50. An empty string or an
        /// unparseable part counts as no requirement and returns true.
        /// </summary>
        public bool GetDecorationCondition_ClickCount(string clickCountData)
        {
            if (string.IsNullOrEmpty(clickCountData))
                return true;

            ///拿到場景數字
            string[] s = clickCountData.Split('-');
            int sceneNum = 0;
            string sceneNumText = s[0].Trim();
            if (!int.TryParse(sceneNumText, out sceneNum))
            {
                return true;
            }

            int count = 0;
            string countText = s[1].Trim();
            if (!int.TryParse(countText, out count))
            {
                return true;
            }

            // Scene numbers are 1-based, so the parsed scene must lie between 1 and the length of
            // ClickCountData for the lookup to succeed.
            int index = sceneNum - 1;
            var clickCount = GameManager.GetInstance().SaveSystem.ClickCountData[index];
            return clickCount.ClickCount >= count;
        }
        #endregion

        #region AchievementTask
        /// <summary>
        /// Each case returns a closure that reads the save data every time it is called, so one
        /// TaskCheck can be polled repeatedly as progress changes. The comparison value is captured
        /// once, when the closure is built.
        /// </summary>
        public TaskCheck GetTaskCheck(AchievementTask task, int comparison = 0)
        {
            switch (task)
            {
                case AchievementTask.Login:///累積登入
                    return () =>
                    {
                        return GameManager.GetInstance().SaveSystem.CumulativeLoginDays >= comparison;
                    };

                case AchievementTask.Click:///接客
                    return () =>
                    {
                        // Totals clicks over all scenes. For example, entries of 30 and 20 give
                        // 50, which meets a comparison of 50.
                        int sum = 0;
                        var clickCountData = GameManager.GetInstance().SaveSystem.ClickCountData;
                        foreach (var data in clickCountData)
                        {
                            sum += data.ClickCount;
                        }
                        return sum >= comparison;
                    };

                // Sums DefeatCount over every entry, the same way the Click case sums clicks.
                case AchievementTask.Defeat://殺敗店員
                    return () =>
                    {
                        int sum = 0;
                        var defeatCountData = GameManager.GetInstance().SaveSystem.DefeatCountData;
                        foreach (var data in defeatCountData)
                        {
                            sum += data.DefeatCount;
                        }
                        return sum >= comparison;
                    };

                case AchievementTask.Power://訓練體力
                    return () =>
                    {
                        int level = GameManager.GetInstance().SaveSystem.playerData.HPLevel;
                        return level >= comparison;
                    };

                case AchievementTask.Eloquence://訓練雄辯
                    return () =>
                    {
                        int level = GameManager.GetInstance().SaveSystem.playerData.EloquenceLevel;
                        return level >= comparison;
                    };

                case AchievementTask.Apologize://訓練解釋
                    return () =>
                    {
                        int level = GameManager.GetInstance().SaveSystem.playerData.ApologizeLevel;
                        return level >= comparison;
                    };

                // Counts the scenes with at least one click, not the clicks themselves. For
                // example, counts of [5, 0, 2] give 2.
                case AchievementTask.CustomerCollection://客人圖鑑完成度
                    return () =>
                    {
                        int sum = 0;
                        var clickCountData = GameManager.GetInstance().SaveSystem.ClickCountData;
                        for (int i = 0; i < clickCountData.Length; i++)
                        {
                            sum += clickCountData[i].ClickCount != 0 ? 1 : 0;
                        }
                        return sum >= comparison;
                    };

                // Counts the clerks whose HasClerk flag is set.
                case AchievementTask.ClerkCollection://店員圖鑑完成度
                    return () =>
                    {
                        int sum = 0;
                        var clerksData = GameManager.GetInstance().SaveSystem.clerksData;
                        for (int i = 0; i < clerksData.Length; i++)
                        {
                            sum += clerksData[i].HasClerk ? 1 : 0;
                        }
                        return sum >= comparison;
                    };

                // Counts the entries defeated at least once, the same way CustomerCollection
                // counts clicked entries.
                case AchievementTask.BossCollection://店長圖鑑完成度
                    return () =>
                    {
                        int sum = 0;
                        var defeatCountData = GameManager.GetInstance().SaveSystem.DefeatCountData;
                        for (int i = 0; i < defeatCountData.Length; i++)
                        {
                            sum += defeatCountData[i].DefeatCount != 0 ? 1 : 0;
                        }
                        return sum >= comparison;
                    };

                // Counts the decorations whose IsHas flag is set.
                case AchievementTask.DecorationCollection://背景圖鑑完成度
                    return () =>
                    {
                        int sum = 0;
                        var decorationData = GameManager.GetInstance().SaveSystem.DecorationData;
                        for (int i = 0; i < decorationData.Length; i++)
                        {
                            sum += decorationData[i].IsHas ? 1 : 0;
                        }
                        return sum >= comparison;
                    };

                // This case and CareForUs ignore comparison and return the saved flag directly.
                case AchievementTask.ExploreEasterEgg:///發現彩蛋
                    return () =>
                    {
                        return GameManager.GetInstance().SaveSystem.playerData.IsExploredEasterEgg;
                    };

                case AchievementTask.CareForUs:///關心我們
                    return () =>
                    {
                        return GameManager.GetInstance().SaveSystem.playerData.IsCaredForUs;
                    };
                default:
                    // An unlisted task can never complete.
                    return () => { return false; };
            }
        }
        #endregion

        #region Reward
        /// <summary>
        /// Only CatCoin and Exp resize the image, so any other type leaves the Image at whatever
        /// size it already had. An unlisted type returns null before touching the image.
        /// </summary>
        public Sprite GetRewardSprite(RewardType reward, Image image)
        {
            string name;
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    name = "Coin_Medium";
                    break;
                case RewardType.BigMoney:
                    name = "Coin_Big";
                    break;
                case RewardType.Cake:
                    name = "goods_03";
                    break;
                case RewardType.CatCoin:
                    image.rectTransform.sizeDelta = new Vector2(38f, 38f);
                    name = "money";
                    break;
                case RewardType.CoffeeBean:
                    name = "goods_02";
                    break;
                case RewardType.Exp:
                    image.rectTransform.sizeDelta = new Vector2(78f, 78f);
                    name = "EXP";
                    break;
                case RewardType.Kanban:
                    name = "goods_01";
                    break;
                case RewardType.Exp_Large:
                    name = "Exp_Large";
                    break;
                case RewardType.Exp_Small:
                    name = "Exp_Small";
                    break;
                default:
                    return null;
            }
            string path = $"Art/UI/BaseUI/006_Shop/{name}";
            return Resources.Load<Sprite>(path);
        }
        /// <summary>
        /// Kanban, CoffeeBean and Cake take their names from ItemPreset ids 1, 2 and 3, which line
        /// up with the goods_01 to goods_03 sprites in GetRewardSprite. Any unlisted type falls
        /// back to the enum member's name.
        /// </summary>
        public string GetRewardName(RewardType reward)
        {
            switch (reward)
            {
                case RewardType.MiddleMoney:
                    return "銀幣(中)";
                case RewardType.BigMoney:
                    return "銀幣(大)";
                case RewardType.Kanban:
                    return Preset<ItemPreset>.Find(1).name;
                case RewardType.Exp:
                    return "經驗值";
                case RewardType.CoffeeBean:
                    return Preset<ItemPreset>.Find(2).name;
                case RewardType.Cake:
                    return Preset<ItemPreset>.Find(3).name;
                case RewardType.CatCoin:
                    return "貓幣";
                case RewardType.Exp_Small:
                    return "Exp+3";
                case RewardType.Exp_Large:
                    return "Exp+10";
                default:
                    return reward.ToString();
            }
        }
        #endregion
    }
}
