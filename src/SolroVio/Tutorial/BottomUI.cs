/*
 * Runs the bottom bar of the tutorial scene. Initialize finds the menu CanvasGroup, the
 * AddCustomer button and its fill image, and ties menu input to the boss fight through
 * TutorialManager's BossAppear and BossPkEnd events. A click counter fills the AddCustomer bar in
 * steps of 1/ButtonClickCount. Each time the counter wraps to zero, one random customer is added,
 * or up to three when the player's IsHasAddTap flag is set, always capped by ClickObjectUI's
 * online limit. The bar also wires or disables the Clerk button that opens the clerk screen.
 * Initialize must run first, because every reference is resolved there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolroVio.Tutorial
{
    public class BottomUI : IUserInterface
    {
        private CanvasGroup canvasGroup;  //MenuToggleButton的CavansGroup
        
        private GameObject addCustomerButton;    //AddCustomerArea
        private Image addCustomerAmountImage;
        /// <summary>
        /// Stays in 0..ButtonClickCount-1; 0 means both an empty bar and a just-completed cycle.
        /// </summary>
        private int index;               //出貨按鈕點擊次數的索引計數器
        
        /// <summary>
        /// Used as both the modulo divisor and the fill step, so it must not be zero: int % 0
        /// throws DivideByZeroException.
        /// </summary>
        public int ButtonClickCount { get; set; }
        private const int adsAddCusCount = 3;           //每次點擊看廣告的出貨數量

        public BottomUI() { }

        #region Override
        public override void Initialize(GameObject canvas)
        {
            // AddCustomer is found through rootUI.transform.parent, so it is a sibling of BottomUI
            // under the canvas and not a child of it.
            rootUI = canvas.transform.Find("BottomUI").gameObject;

            //黑底
            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();

            //黑底框
            GameObject BG = rootUI.transform.Find("BG").gameObject;

            //出貨按鈕
            addCustomerButton = rootUI.transform.parent.Find("AddCustomer").gameObject;
            //填滿的特效
            addCustomerAmountImage = addCustomerButton.transform.Find("Value").GetComponent<Image>();
            addCustomerButton.transform.Find("Button").GetComponent<Button>().onClick.AddListener(AddCustomerEvent);

            //訂閱事件
            //訂閱BOSS出現的事件：當Boss出現後，則不讓MenuToggleButton接收點擊
            TutorialManager.GetInstance().observerEvent.BossAppear.Register(() =>
            {
                EnableMenuButton(false);
            });

            //訂閱BOSS結束pk的事件：當Boss結束戰鬥，會重新讓MenuToggleButton接收點擊
            TutorialManager.GetInstance().observerEvent.BossPkEnd.Register(() =>
            {
                EnableMenuButton(true);
            });
            // Ten clicks fill the bar once.
            ButtonClickCount = ConstData.ADD_CUSTOMER_BUTTON_CLICK_COUNT;
        }

        //打開或關閉Menu按鈕，會隨著Boss出現而打開或關閉。
        public void EnableMenuButton(bool enable)
        {
            // With blocksRaycasts false, clicks pass through every graphic in the group, so none
            // of its buttons respond while the bar stays visible.
            canvasGroup.blocksRaycasts = enable;
        }
        public override void Release(){}

        public override void Update()
        {
            if (!IsVisible()) return;
            
        }

        #endregion

        #region AddCustomerEvent
        //點擊出貨按鈕事件
        private void AddCustomerEvent()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");

            //每次點擊將bar上的填滿量增加，達到次數後歸零
            index = (index + 1) % ButtonClickCount;
            // Example with ButtonClickCount 10: clicks one to nine give index 1..9 and a fill of
            // 0.1..0.9. The tenth click wraps index to 0, empties the bar and triggers the spawn
            // below.
            addCustomerAmountImage.fillAmount = index * (1f/ButtonClickCount);
            //特效的邏輯
            addCustomerButton.transform.localScale = Vector3.one;
            // Grows to 1.1 over 0.1s, then the completion callback shrinks it back over another
            // 0.1s, so the pulse lasts 0.2s.
            addCustomerButton.transform.DOScale(Vector3.one * 1.1f, 0.1f).onComplete = delegate
            {
                addCustomerButton.transform.DOScale(Vector3.one, 0.1f);
            };

            //填滿進度條後會增加隨機客人
            if (index == 0)
            {
                var system = Core.GetSystem<CustomerSystem>();
                if (GameManager.GetInstance().SaveSystem.playerData.IsHasAddTap)
                {
                    for (int i = 0; i < adsAddCusCount; i++)
                    {
                        // The cap is rechecked on each pass, so with 14 of 15 customers present
                        // only one of the three is added.
                        if (system.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                        {
                            system.AddRandomIDCustomer();
                        }
                    }
                }
                else
                {
                    if (system.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                    {
                        system.AddRandomIDCustomer();
                    }
                }
            }
        }
        #endregion

        #region SetActive
        public void SetActiveAddCustomerButton(bool active)
        {
            addCustomerButton.SetActive(active);
        }
        #endregion

        #region ClerkView
        public void InitializeClerkButton()
        {
            var button = rootUI.transform.Find("BG/Clerk").GetComponent<Button>();
            button.interactable = true;
            button.onClick.AddListener(() =>
            {
                TutorialManager.GetInstance().OpenUI(UIState.eClerkUI);
            });
        }

        /// <summary>
        /// Only interactable is cleared; listeners added by InitializeClerkButton stay registered
        /// and work again if the button becomes interactable.
        /// </summary>
        public void UninteractClerkButton()
        {
            var button = rootUI.transform.Find("BG/Clerk").GetComponent<Button>();
            button.interactable = false;
        }


        #endregion
    }
}
