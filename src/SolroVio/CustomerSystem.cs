/*
 * Keeps the list of on-screen clickable objects and decides which customers and bosses may appear.
 * Initialize creates the Carton and ShibaInu objects from Resources prefabs, loads every customer
 * preset and registers each customer prefab with the object pool. UpdateCustomerPresets and
 * UpdateBossCustomerPresets filter presets by player level and by the current decoration's
 * forbidden lists. The spawn and draw methods pick from those filtered lists, so the lists must be
 * refreshed first. Each frame, Update sorts OnClickObjects by height to set draw order, then
 * updates each object.
 */
using System.Collections.Generic;

using UnityEngine;

namespace SolroVio
{
    public class CustomerSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// This is the Resources path prefix; customer prefabs load from
        /// "Prefab/Customer/&lt;ID&gt;".
        /// </summary>
        private const string OBJECT_PATH = "Prefab/";

        public List<CustomerPreset> AllPresets { get; private set; }
        public List<GameObject> CustomerPrefabs { get; private set; }

        /// <summary>
        /// Holds Carton, ShibaInu and every spawned Customer; the customer count methods filter
        /// this list by exact type.
        /// </summary>
        public List<OnClickObject> OnClickObjects { get; private set; }
        /// <summary>
        /// The subset of AllPresets that AddRandomIDCustomer draws from; it stays empty until
        /// UpdateCustomerPresets runs.
        /// </summary>
        public List<CustomerPreset> CurrentPresets { get; private set; }

        public Carton Carton { get; private set; }
        public ShibaInu ShibaInu { get; private set; }

        /// <summary>
        /// Boss ids (1-based) allowed by level and decoration, filled by UpdateBossCustomerPresets.
        /// </summary>
        public List<int> BossCurrentPresets { get; private set; }

        public void Initialize()
        {
            OnClickObjects = new List<OnClickObject>();
            CurrentPresets = new List<CustomerPreset>();
            CustomerPrefabs = new List<GameObject>();
            BossCurrentPresets = new List<int>();

            // Carton and ShibaInu are created once, parented under the ClickObjectUI canvas and
            // left inactive; TimeSystem activates and hides them later.
            GameObject carton = GameObject.Instantiate(Resources.Load<GameObject>(OBJECT_PATH + "Carton"));
            carton.name = "Carton";
            carton.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            carton.SetActive(false);

            Carton = new Carton(carton, ConstData.ON_CLICK_COUNT_CARTON);
            this.OnClickObjects.Add(Carton);

            GameObject shibaInu = GameObject.Instantiate(Resources.Load<GameObject>(OBJECT_PATH + "ShibaInu"));
            shibaInu.name = "ShibaInu";
            shibaInu.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            shibaInu.SetActive(false);

            ShibaInu = new ShibaInu(shibaInu, 1);
            this.OnClickObjects.Add(ShibaInu);

            AllPresets = Preset<CustomerPreset>.GetAll();

            LoadAllCustomerPrefabs();
        }

        public void Release()
        {
            AllPresets.Clear();
            OnClickObjects.Clear();
            CustomerPrefabs.Clear();
            CurrentPresets.Clear();
        }

        public void Update()
        {
            UpdateCustomer();
        }

        public void SetRandomCarton()
        {
            // Reactivates the single Carton at a random point in the customer move range and
            // resets its click count, rotation and scale.
            Carton.GameObject.SetActive(true);
            Carton.RefreshClickCount();
            float x = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
            float y = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
            Carton.RectTransform.localPosition = new Vector3(x, y);
            Carton.RectTransform.localRotation = Quaternion.identity;
            Carton.RectTransform.localScale = Vector3.one;
        }

        public void ShibaInuAppear()
        {
            ShibaInu.GameObject.SetActive(true);
            // ShibaInu always starts at the fixed spawn position with its movement AI reset.
            ShibaInu.Movement.InitAIState();
            ShibaInu.IsValid = true;
            ShibaInu.RectTransform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            ShibaInu.RectTransform.localRotation = Quaternion.identity;
            ShibaInu.RectTransform.localScale = Vector3.one;
        }

        private void UpdateCustomer()
        {
            // Sorting by descending y gives the highest object sibling index 0, so it is drawn
            // first. For example, objects at y 100 and -50 get indices 0 and 1, which puts the
            // lower one in front.
            OnClickObjects.Sort((OnClickObject a, OnClickObject b) =>
            {
                return b.RectTransform.position.y.CompareTo(a.RectTransform.position.y);
            });

            for (int i = 0; i < OnClickObjects.Count; i++)
            {
                OnClickObjects[i].RectTransform.SetSiblingIndex(i);

                OnClickObjects[i].Update();
            }
        }

        public void RemoveCustomer(int instanceID)
        {
            // Objects are matched by GameObject instance ID; an unknown id returns without
            // changing anything.
            OnClickObject onClickObject = OnClickObjects.Find(x => x.GameObject.GetInstanceID().Equals(instanceID));

            if (onClickObject == null)
            {
                return;
            }

            OnClickObjects.Remove(onClickObject);

            // タップ進行中の状態を解除
            CheckTapButtonIsActive();
        }

        public void AddRandomIDCustomer()
        {
            // Nothing spawns when no preset passed the level and decoration filter.
            if (CurrentPresets.Count == 0)
            {
                return;
            }

            int index = Tools.GetRandom(0, CurrentPresets.Count);
            int id = CurrentPresets[index].ID;

            AddCustomer(id);

            // Re-evaluates the add-customer button now that the count has grown.
            CheckTapButtonIsActive();
        }

        // 特定のIDを持つお客様の生成
        public void AddCustomer(int id)
        {
            // A null from the factory adds nothing and records nothing in save data.
            Customer customer = MonoInstance<MainManager>.GetInstance().Factory.CreateCustomer(id);

            if (customer == null)
            {
                return;
            }

            OnClickObjects.Add(customer);

            // Recorded so that LoadPreviousCustomerIDsData can rebuild the same customers from
            // save data.
            MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.Add(id);
        }

        // お客の出現条件チェック
        public void UpdateCustomerPresets()
        {
            int currentPlayerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            CurrentPresets.Clear();
            // Keeps presets whose level is at or below the player's and that the current
            // decoration does not forbid; at player level 4, for example, a level-5 preset is
            // excluded.
            CurrentPresets = AllPresets.FindAll(x => x.level <= currentPlayerLevel && CheckCustomerInDecorationAvailable(x.ID));
        }

        // お客様Prefabの読み込み
        private void LoadAllCustomerPrefabs()
        {
            for (int i = 0; i < this.AllPresets.Count; i++)
            {
                // For example, preset ID 12 loads "Prefab/Customer/12"; CustomerPrefabs keeps
                // AllPresets order, with one entry per preset.
                string path = OBJECT_PATH + "Customer/" + AllPresets[i].ID.ToString();
                GameObject gameObject = Resources.Load<GameObject>(path);
                CustomerPrefabs.Add(gameObject);

                // オブジェクトプールに登録
                Singleton<ObjectPooler>.Instance.Register(gameObject, 0);
            }
        }

        // セーブデータのID一つ一つの生成
        public void LoadPreviousCustomerIDsData()
        {
            // ID
            List<int> ids = MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.IDs;

            for (int i = 0; i < ids.Count; i++)
            {
                // These ids already come from save data, so unlike AddCustomer nothing is added to
                // NowCustomerIDsData; ids the factory cannot build are skipped.
                Customer nextCustomer = MonoInstance<MainManager>.GetInstance().Factory.CreateCustomer(ids[i]);
                if (nextCustomer == null)
                {
                    continue;
                }
                
                // Positions are not restored; each rebuilt customer gets a random point in the
                // move range.
                float x = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
                float y = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
                nextCustomer.RectTransform.localPosition = new Vector3(x, y);
                
                OnClickObjects.Add(nextCustomer);
            }
        }

        // 装飾の禁止リストに入ってるお客を出現させないチェク
        private bool CheckCustomerInDecorationAvailable(int customerID)
        {
            int decorationID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
            LayoutPreset layoutPreset = Preset<LayoutPreset>.Find(decorationID);

            // A null or empty forbidden list allows every customer.
            if (layoutPreset.forbiddenCustomerIDs != null && layoutPreset.forbiddenCustomerIDs.Length != 0)
            {
                for (int i = 0; i < layoutPreset.forbiddenCustomerIDs.Length; i++)
                {
                    if (customerID == layoutPreset.forbiddenCustomerIDs[i])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // セーブで使用
        public OnClickObject GetCustomer(int instanceID)
        {
            return OnClickObjects.Find(x => x.GameObject.GetInstanceID().Equals(instanceID));
        }

        // 現在出ているお客さんのみを取得
        public List<OnClickObject> GetCurrentCustomers()
        {
            // This is an exact type match, so Carton, ShibaInu and any subclass of Customer are
            // not returned or counted.
            return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer)));
        }

        // 現在出ているお客さんの数を取得
        public int GetCurrentCustomerCount()
        {
            return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer))).Count;
        }

        // 以下はボス客用の処理
        public void UpdateBossCustomerPresets()
        {
            int currentPlayerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            BossCurrentPresets.Clear();

            // Boss ids are treated as 1..Length inclusive. With three bosses at levels 2, 6 and 4
            // and the player at level 5, ids 1 and 3 are kept unless forbidden.
            for (int i = 1; i <= Preset<BossCustomersPreset>.Length; i++)
            {
                int bossLevel = Preset<BossCustomersPreset>.Find(i).level;
                if (bossLevel <= currentPlayerLevel)
                {
                    if (CheckBossInDecorationAvailable(i))
                    {
                        BossCurrentPresets.Add(i);
                    }
                }
            }
        }

        // ボスが禁止リストに登録してたら、抽選しない用のも処理
        private bool CheckBossInDecorationAvailable(int bossID)
        {
            int decorationID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
            LayoutPreset layoutPreset = Preset<LayoutPreset>.Find(decorationID);

            if (layoutPreset.forbiddenBossIDs != null && layoutPreset.forbiddenBossIDs.Length != 0)
            {
                for (int i = 0; i < layoutPreset.forbiddenBossIDs.Length; i++)
                {
                    if (bossID == layoutPreset.forbiddenBossIDs[i])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        // ボスのIDをランダムから取得
        public int RandomIDBossCustomer()
        {
            // 0 is the no-boss result; the TimeSystem caller then spawns a regular customer.
            if (BossCurrentPresets.Count == 0)
            {
                return 0;
            }

            List<int> canAppearBossIdList = new List<int>();
            // Both filters below index DefeatCountData by bossID - 1.
            DefeatCountData[] allBoss = MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData;

            // まだ登場してないボス客のみを抽選
            canAppearBossIdList = BossCurrentPresets.FindAll(x => !allBoss[x - 1].HasAppeared);

            // もし登場してないボス客が居なかったら、ブラックリストに入ってないボス客で抽選
            if (canAppearBossIdList.Count == 0)
            {
                // Once every eligible boss has appeared, the fallback pool is the bosses not
                // marked IsBlacklist. For example, eligible [1, 3] with both appeared and 3
                // blacklisted leaves [1].
                canAppearBossIdList = BossCurrentPresets.FindAll(x => !allBoss[x - 1].IsBlacklist);
            }

            // 万が一、対象が居なくても、お客は来るよ
            if (canAppearBossIdList.Count == 0)
            {
                return 0;
            }

            int index = Tools.GetRandom(0, canAppearBossIdList.Count);
            return canAppearBossIdList[index];
        }

        public void CheckTapButtonIsActive()
        {
            // Character画面以外は、処理終了
            if (MonoInstance<MainManager>.GetInstance().GetCurrentUIState() != UIState.eCharacterUI)
            {
                return;
            }

            // The button stays enabled while regular customers are below the online maximum, so 5
            // of 6 enables it and 6 of 6 disables it.
            bool isActive = GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine;
            Core.GetUI<BottomUI>().SetActiveAddCustomerButton(isActive);
        }
    }
}
