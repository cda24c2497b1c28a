/*
 * Keeps every clickable object on the customer screen, which is a carton, a Shiba Inu and the
 * customers, in one list. Each frame the list is sorted by height and drawn and updated in that
 * order. Initialize must run first, because it creates the lists, the two fixed objects, the
 * customer presets and their pooled prefabs. Customers are filtered by player level and by the
 * current decoration's forbidden IDs. Created customer IDs are written to save data so
 * LoadPreviousCustomerIDsData can rebuild them. Boss selection applies the same level and
 * decoration filters and also skips blacklisted bosses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolroVio.Tutorial
{
    // お客様関連を管理するクラス
    public class CustomerSystem : IGameSystem, IUpdatable
    {
        /// <summary>
        /// Every customer preset; LoadAllCustomerPrefabs and the level filter both read from it.
        /// </summary>
        public List<CustomerPreset> AllPresets { get; private set; }
        /// <summary>
        /// Prefabs in the same order as AllPresets, loaded by preset ID.
        /// </summary>
        public List<GameObject> CustomerPrefabs { get; private set; }
        /// <summary>
        /// Everything that is clicked and updated each frame: the carton, the Shiba Inu and all
        /// created customers.
        /// </summary>
        public List<OnClickObject> OnClickObjects { get; private set; }
        /// <summary>
        /// Customer presets that can appear now, rebuilt by UpdateCustomerPresets.
        /// </summary>
        public List<CustomerPreset> CurrentPresets { get; private set; }
        public Carton Carton { get; private set; }
        public ShibaInu ShibaInu { get; private set; }
        /// <summary>
        /// Boss IDs that can appear now, rebuilt by UpdateBossCustomerPresets.
        /// </summary>
        public List<int> BossCurrentPresets { get; private set; }
        // 初期化処理
        public void Initialize()
        {
            OnClickObjects = new List<OnClickObject>();
            CurrentPresets = new List<CustomerPreset>();
            CustomerPrefabs = new List<GameObject>();
            BossCurrentPresets = new List<int>();

            // The carton and the Shiba Inu are created once, hidden, under the click-object
            // canvas. They stay in OnClickObjects, and the appear methods reuse them.
            GameObject carton = Object.Instantiate(Resources.Load<GameObject>("Prefab/Carton"));
            carton.name = "Carton";
            carton.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            carton.SetActive(false);
            Carton = new Carton(carton, ConstData.ON_CLICK_COUNT_CARTON);
            OnClickObjects.Add(Carton);

            GameObject shibaInu = Object.Instantiate(Resources.Load<GameObject>("Prefab/ShibaInu"));
            shibaInu.name = "ShibaInu";
            shibaInu.transform.SetParent(Core.GetUI<ClickObjectUI>().CanvasRoot);
            shibaInu.SetActive(false);
            ShibaInu = new ShibaInu(shibaInu, 1);
            OnClickObjects.Add(ShibaInu);

            // Presets must be loaded before LoadAllCustomerPrefabs, which iterates them.
            AllPresets = Preset<CustomerPreset>.GetAll();
            LoadAllCustomerPrefabs();
        }
        // 解放処理
        public void Release()
        {
            AllPresets.Clear();
            OnClickObjects.Clear();
            CustomerPrefabs.Clear();
            CurrentPresets.Clear();
        }
        // 更新処理
        public void Update()
        {
            UpdateCustomer();
        }
        public void SetRandomCarton()
        {
            Carton.GameObject.SetActive(true);
            // Resets the click count and places the carton at a random spot inside the customer
            // move range, with rotation and scale reset.
            Carton.RefreshClickCount();

            float randX = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
            float randY = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
            Carton.RectTransform.localPosition = new Vector3(randX, randY);
            Carton.RectTransform.localRotation = Quaternion.identity;
            Carton.RectTransform.localScale = Vector3.one;
        }
        public void ShibaInuAppear()
        {
            ShibaInu.GameObject.SetActive(true);
            // Resets the AI and enables the dog at the fixed customer spawn point.
            ShibaInu.Movement.InitAIState();
            ShibaInu.IsValid = true;
            ShibaInu.RectTransform.localPosition = ConstData.CUSTOMER_SPAWN_POSITION;
            ShibaInu.RectTransform.localRotation = Quaternion.identity;
            ShibaInu.RectTransform.localScale = Vector3.one;
        }
        // 更新処理（お客さん）
        private void UpdateCustomer()
        {
            // Sorts by world y, highest first. Higher objects get lower sibling indices and are
            // drawn behind. For example, with y 300 and y 100, the y 300 object gets index 0 and
            // the y 100 object is drawn over it.
            OnClickObjects.Sort((a, b) => b.RectTransform.position.y.CompareTo(a.RectTransform.position.y));
            for (int i = 0; i < OnClickObjects.Count; i++)
            {
                OnClickObjects[i].RectTransform.SetSiblingIndex(i);
                OnClickObjects[i].Update();
            }
        }
        // お客様のリムーブ
        public void RemoveCustomer(int instanceID)
        {
            // Looks up by GameObject instance ID. An unknown ID does nothing, and the add-customer
            // button is checked again only after a removal.
            OnClickObject targetCustomer = OnClickObjects.Find(x => x.GameObject.GetInstanceID().Equals(instanceID));
            if (targetCustomer == null) return;
            OnClickObjects.Remove(targetCustomer);
            CheckTapButtonIsActive();
        }
        // 生成可能なお客様をランダム追加
        public void AddRandomIDCustomer()
        {
            // Returns without doing anything when no preset currently qualifies.
            if (CurrentPresets.Count == 0) return;
            int randIndex = Tools.GetRandom(0, CurrentPresets.Count);
            int targetCustomerID = CurrentPresets[randIndex].ID;

            AddCustomer(targetCustomerID);
            CheckTapButtonIsActive();
        }
        // お客様の追加
        public Customer AddCustomer(int id)
        {
            // Only a successful creation is added to the list and recorded in save data, so the
            // saved IDs match the customers that exist. The position is left as the factory set
            // it.
            Customer createdCustomer = MonoInstance<TutorialManager>.GetInstance().Factory.CreateCustomer(id);
            if (createdCustomer == null) return null;
            OnClickObjects.Add(createdCustomer);
            MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.Add(id);
            return createdCustomer;
        }
        // お客様プリセットの更新（現在の値で）
        public void UpdateCustomerPresets()
        {
            int currentPlayerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            CurrentPresets.Clear();
            // A preset qualifies when its level is at most the player's level and the current
            // decoration does not forbid its ID.
            CurrentPresets = AllPresets.FindAll(x => (x.level <= currentPlayerLevel) && CheckCustomerInDecorationAvailable(x.ID));
        }
        // すべてのお客様Prefabをロードする
        private void LoadAllCustomerPrefabs()
        {
            for (int i = 0; i < AllPresets.Count; i++)
            {
                string path = $"Prefab/Customer/{AllPresets[i].ID.ToString()}";
                GameObject customerPrefab = Resources.Load<GameObject>(path);

                CustomerPrefabs.Add(customerPrefab);
                // Registers each prefab with the shared object pooler so the factory can draw from
                // it.
                Singleton<ObjectPooler>.Instance.Register(customerPrefab, 0);
            }
        }
        // 前回生成したお客様を再ロード
        public void LoadPreviousCustomerIDsData()
        {
            // Rebuilds customers from the saved ID list without appending those IDs again. IDs
            // that fail to create are skipped, and each rebuilt customer gets a random position in
            // the move range.
            List<int> previousIDs = MonoInstance<GameManager>.GetInstance().SaveSystem.NowCustomerIDsData.IDs;
            for (int i = 0; i < previousIDs.Count; i++)
            {
                Customer createdCustomer = MonoInstance<TutorialManager>.GetInstance().Factory.CreateCustomer(previousIDs[i]);
                if (createdCustomer == null) continue;

                float randX = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_X.x, ConstData.CUSTOMER_MOVE_RANGE_X.y);
                float randY = Tools.GetRandom(ConstData.CUSTOMER_MOVE_RANGE_Y.x, ConstData.CUSTOMER_MOVE_RANGE_Y.y);
                createdCustomer.RectTransform.localPosition = new Vector3(randX, randY);
                OnClickObjects.Add(createdCustomer);
            }
        }
        // 現在の家具でお客様idが生成可能か
        private bool CheckCustomerInDecorationAvailable(int customerID)
        {
            int currentDecorationID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
            LayoutPreset decorationPreset = Preset<LayoutPreset>.Find(currentDecorationID);
            // A null or empty forbidden list allows every customer.
            if (decorationPreset.forbiddenCustomerIDs != null && decorationPreset.forbiddenCustomerIDs.Length != 0)
            {
                for (int i = 0; i < decorationPreset.forbiddenCustomerIDs.Length; i++)
                {
                    if (customerID == decorationPreset.forbiddenCustomerIDs[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // お客様の取得
        public OnClickObject GetCustomer(int instanceID)
        {
            return OnClickObjects.Find(x => x.GameObject.GetInstanceID().Equals(instanceID));
        }
        // 現在のお客様の取得
        public List<OnClickObject> GetCurrentCustomers()
        {
            // Compares exact types, so the carton, the Shiba Inu and any subclass of Customer are
            // not counted.
            return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer)));
        }
        // 現在のお客様の数を取得
        public int GetCurrentCustomerCount()
        {
            return OnClickObjects.FindAll(x => x.GetType().Equals(typeof(Customer))).Count;
        }

        public void UpdateBossCustomerPresets()
        {
            int currentPlayerLevel = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.Level;
            BossCurrentPresets.Clear();

            // Treats boss IDs as running from 1 to the preset count inclusive, and looks up each
            // one by ID.
            for (int i = 1; i <= Preset<BossCustomersPreset>.Length; i++)
            {
                int level = Preset<BossCustomersPreset>.Find(i).level;
                if (level <= currentPlayerLevel && CheckBossInDecorationAvailable(i))
                {
                    BossCurrentPresets.Add(i);
                }
            }
        }
        private bool CheckBossInDecorationAvailable(int bossID)
        {
            int currentDecorationID = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.NowDecorationID;
            LayoutPreset decorationPreset = Preset<LayoutPreset>.Find(currentDecorationID);
            // A null or empty forbidden list allows every boss.
            if (decorationPreset.forbiddenBossIDs != null && decorationPreset.forbiddenBossIDs.Length != 0)
            {
                for (int i = 0; i < decorationPreset.forbiddenBossIDs.Length; i++)
                {
                    if (bossID == decorationPreset.forbiddenBossIDs[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Picks a random boss among the currently allowed ones that are not blacklisted. Returns 0
        /// when none remain; because candidate IDs start at 1, 0 never appears as a real choice.
        /// </summary>
        public int RandomIDBossCustomer()
        {
            if (BossCurrentPresets.Count == 0)
            {
                return 0;
            }
            List<int> notBlackBossIds = new List<int>(); // ブラックリスト以外の意味

            for (int i = 0; i < BossCurrentPresets.Count; i++)
            {
                // Save data is indexed from zero, so boss ID 1 reads DefeatCountData[0].
                int bossIndex = BossCurrentPresets[i] - 1;
                if (!MonoInstance<GameManager>.GetInstance().SaveSystem.DefeatCountData[bossIndex].IsBlacklist)
                {
                    notBlackBossIds.Add(BossCurrentPresets[i]);
                }
            }

            if (notBlackBossIds.Count == 0)
            {
                return 0;
            }

            int randIndex = Tools.GetRandom(0, notBlackBossIds.Count);
            return notBlackBossIds[randIndex];
        }
        public void CheckTapButtonIsActive()
        {
            // Only touches the button while the character UI is the current state.
            if (MonoInstance<TutorialManager>.GetInstance().GetCurrentUIState() != UIState.eCharacterUI) return;
            // The add-customer button stays enabled while the number of real customers is below
            // the online maximum; the carton and dog are not counted.
            bool isActive = GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine;
            Core.GetUI<BottomUI>().SetActiveAddCustomerButton(isActive);
        }
    }
}
