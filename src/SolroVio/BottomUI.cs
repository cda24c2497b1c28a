/*
 * Wires the bottom menu: five buttons open their screens through MainManager, and an add-customer
 * button fills a progress image and adds customers on each full cycle of clicks. Boss events
 * toggle raycast blocking on the panel's CanvasGroup, disabling the menu when a boss appears and
 * enabling it when the boss fight ends. Release removes the same handler instances Initialize
 * registered.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class BottomUI : IUserInterface
    {
        private CanvasGroup canvasGroup;

        public int ButtonClickCount { get; set; }

        private GameObject addCustomerButton;
        private Image addCustomerAmountImage;
        /// <summary>
        /// Click position within the current cycle, 0..ButtonClickCount-1; it persists between
        /// clicks.
        /// </summary>
        private int index = 0;

        private const int adsAddCusCount = 3;

        /// <summary>
        /// Kept as fields so Release can pass back the very delegate instances that were
        /// registered.
        /// </summary>
        private Action onBossAppear;
        private Action onBossPkEnd;

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("BottomUI").gameObject;
            canvasGroup = rootUI.transform.GetComponent<CanvasGroup>();
            GameObject BG = rootUI.transform.Find("BG").gameObject;

            // 下方按鈕的行為都給中繼站發派
            Button btn;

            btn = BG.transform.Find("Decorate").GetComponent<Button>();
            btn.onClick.AddListener(() => MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eDecorateUI));

            btn = BG.transform.Find("Gallery").GetComponent<Button>();
            btn.onClick.AddListener(() => MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eGalleryUI));

            btn = BG.transform.Find("Clerk").GetComponent<Button>();
            btn.onClick.AddListener(() => MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eClerkUI));

            btn = BG.transform.Find("Personal").GetComponent<Button>();
            btn.onClick.AddListener(() => MonoInstance<MainManager>.GetInstance().OpenUI(UIState.ePersonalUI));

            btn = BG.transform.Find("Shop").GetComponent<Button>();
            btn.onClick.AddListener(() => MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eShopUI));

            addCustomerButton = BG.transform.Find("AddCustomer").gameObject;
            btn = addCustomerButton.transform.Find("Button").GetComponent<Button>();
            btn.onClick.AddListener(AddCustomerEvent);
            addCustomerAmountImage = addCustomerButton.transform.Find("Value").GetComponent<Image>();

            onBossAppear = () => EnableMenuButton(false);
            onBossPkEnd = () => EnableMenuButton(true);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossAppear.Register(onBossAppear);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Register(onBossPkEnd);

            // Clicks per cycle; must be nonzero since AddCustomerEvent takes the click index
            // modulo this value.
            ButtonClickCount = ConstData.ADD_CUSTOMER_BUTTON_CLICK_COUNT;
        }

        public void EnableMenuButton(bool enable)
        {
            // Turning off blocksRaycasts makes the whole panel ignore clicks without hiding it.
            canvasGroup.blocksRaycasts = enable;
        }

        public override void Release()
        {
            // 刪除事件, 避免場景離開報錯問題
            MonoInstance<MainManager>.GetInstance().observerEvent.BossAppear.Remove(onBossAppear);
            MonoInstance<MainManager>.GetInstance().observerEvent.BossPkEnd.Remove(onBossPkEnd);
        }

        public override void Update()
        {
            if (!IsVisible()) return;
        }

        private void AddCustomerEvent()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE02");

            // With ButtonClickCount 5, clicks 1 to 4 set index 1 to 4 and fill 0.2 to 0.8; the
            // fifth wraps to 0, empties the image and adds customers.
            index = (index + 1) % ButtonClickCount;

            addCustomerAmountImage.fillAmount = index * (1.0f / ButtonClickCount);
            // Resets the scale so each click's pulse starts from normal size, then grows to 1.1
            // and back over 0.1 s each way.
            addCustomerButton.transform.localScale = Vector3.one;
            addCustomerButton.transform
                .DOScale(Vector3.one * 1.1f, 0.1f)
                .onComplete = () => addCustomerButton.transform.DOScale(Vector3.one, 0.1f);

            if (index == 0)
            {
                var customerSys = Core.GetSystem<CustomerSystem>();

                // With IsHasAddTap up to three customers are tried, each checked against the
                // online limit, e.g. limit 10 with 9 present adds only one; otherwise at most one
                // is added.
                if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAddTap)
                {
                    for (int i = 0; i < adsAddCusCount; i++)
                    {
                        if (customerSys.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                        {
                            customerSys.AddRandomIDCustomer();
                        }
                    }
                }
                else
                {
                    if (customerSys.GetCurrentCustomerCount() < Core.GetUI<ClickObjectUI>().MaxCustomerCount_OnLine)
                    {
                        customerSys.AddRandomIDCustomer();
                    }
                }
            }
        }

        public void SetActiveAddCustomerButton(bool active)
        {
            addCustomerButton.SetActive(active);
        }

    }
}
