/*
 * Detects taps on customers and counts them toward the boss fight. While the screen is visible,
 * the state is eCharacterUI, no system UI is open and the left mouse button is held, each frame
 * raycasts this canvas. If the top hit is tagged Customer, OnClick is called on the matching
 * customer. The ClickCustomer event decrements CurrentBossAppearClickCount, and
 * RefreshBossClickCount restores it to BossAppearClickCount. When the mouse is released anywhere
 * but on a Button, the IDs of the customers in the shop are saved. The class also holds the
 * customer caps that BottomUI checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class ClickObjectUI : IUserInterface
    {

        #region Field
        /// <summary>
        /// Hits only graphics on this canvas, unlike the EventSystem-wide raycast used on release.
        /// </summary>
        private GraphicRaycaster raycaster;    //看見所有可以被點擊的元件
        private EventSystem eventSystem;       //事件系統
        #endregion

        #region Property   
        /// <summary>
        /// 可點擊物件的根節點
        /// </summary>
        public Transform CanvasRoot { get; private set; }
        /// <summary>
        /// Boss出現前剩餘的點擊次數
        /// </summary>
        public int CurrentBossAppearClickCount { get; set; }
        /// <summary>
        /// 觸發Boss出現所需的點擊次數
        /// </summary>
        public int BossAppearClickCount { get; set; }
        /// <summary>
        /// 離線時的客人數量上限
        /// </summary>
        public int MaxCustomerCount_OffLine { get; set; }
        /// <summary>
        /// 上限最大被限制在15位，給Boss大戰一些空間
        /// </summary>
        public int MaxCustomerCount_OnLine { get; set; }
        #endregion

        public ClickObjectUI() { }

        #region Override
        public override void Initialize(GameObject canvas)
        {
            // base.Initialize sets rootUI, which is read immediately below.
            base.Initialize(canvas);
            CanvasRoot = rootUI.transform;
            if (CanvasRoot)
            {
                raycaster = CanvasRoot.GetComponent<GraphicRaycaster>();
            }

            // The current EventSystem is captured once here and used to build pointer data.
            eventSystem = EventSystem.current;

            //訂閱
            TutorialManager.GetInstance().observerEvent.ClickCustomer.Register(() =>
            {
                Singleton<AudioController>.Instance.PlayOneShot("SE03");
                CurrentBossAppearClickCount--;
            });

            MaxCustomerCount_OffLine = ConstData.AUTO_ADD_OFF_LINE_MAX_CUSTOMER_COUNT;
            // BottomUI checks this cap before adding each customer.
            MaxCustomerCount_OnLine = ConstData.AUTO_ADD_ON_LINE_MAX_CUSTOMER_COUNT;
            BossAppearClickCount = ConstData.BOSS_APPEAR_COUNT; //點擊客人次數達到後會觸發Boss戰

            // Must come after BossAppearClickCount is set; otherwise the remaining count would
            // start at 0.
            RefreshBossClickCount();
        }

        public override void Update()
        {  

            if (!IsVisible()) return;
        
            if (TutorialManager.GetInstance().GetCurrentUIState() == UIState.eCharacterUI)      //確認在店員畫面才偵測點擊客人
            {
                DetectMouseEvent();
            }
        }
        #endregion

        #region UI_Utility
        public void RefreshBossClickCount()
        {
            CurrentBossAppearClickCount = BossAppearClickCount;
        }

        //Raycast，偵測滑鼠事件(滑鼠點客人)
        void DetectMouseEvent()       //左鍵點擊客人
        {
            if (GameManager.GetInstance().IsSystemUIOpen()) return;      //UI開著就不再有回應，避免被觸發
            // GetMouseButton is true on every frame the button is held, so a customer under the
            // pointer gets OnClick on each of those frames, and dragging sweeps across customers.
            if (Input.GetMouseButton(0))
            {
                var results = GraphicRaycast();
                if (results.Count != 0)
                {
                    // Only the topmost hit is considered.
                    if (results[0].gameObject)
                    {
                        CustomerOnSlash(results);
                    }
                }
            }

            // RaycastAll checks every raycaster. If the top hit has a Button, the save is skipped,
            // so releases on buttons do not save customers.
            if (Input.GetMouseButtonUp(0))
            {
                PointerEventData data = new PointerEventData(eventSystem)
                {
                    pressPosition = Input.mousePosition,
                    position = Input.mousePosition
                };

                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(data, results);

                if (results != null && results.Count != 0)
                {
                    var button = results[0].gameObject.GetComponent<Button>();
                    if (button) return;
                }

                GameManager.GetInstance().SaveSystem.NowCustomerIDsData.Save();      //目前在店裡的客人資訊會被Save
            }
        }

        List<RaycastResult> GraphicRaycast()
        {
            PointerEventData data = new PointerEventData(eventSystem)
            {
                pressPosition = Input.mousePosition,
                position = Input.mousePosition
            };

            List<RaycastResult> results = new List<RaycastResult>();  //紀錄滑鼠當下指標指過的東西
            raycaster.Raycast(data, results);

            return results;
        }

        void CustomerOnSlash(List<RaycastResult> objects)
        {
            var sysCustomer = Core.GetSystem<CustomerSystem>();

            if (objects[0].gameObject.tag != "Customer") return;//先檢查前面是否為Customer的tag

            // The key passed to GetCustomer is the instance ID of the hit object's grandparent, so
            // the tagged graphic must sit two levels below that object.
            int instanceID = objects[0].gameObject.transform.parent.parent.gameObject.GetInstanceID();
            sysCustomer.GetCustomer(instanceID).OnClick();
        }

        public void SetActiveCanvasRoot(bool active)
        {
            // Also shows or hides BottomUI's AddCustomer button, so both appear together.
            CanvasRoot.gameObject.SetActive(active);
            Core.GetUI<BottomUI>().SetActiveAddCustomerButton(active);
        }
        #endregion
    }
}
