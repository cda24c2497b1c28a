/*
 * The shop screen. The in-app products and the cat-money packs are buttons that carry an IAPModel
 * with their product id (set in the scene, with the button's click on the model's Buy method); the
 * model keeps each button's price (through IAPManager), owned mark and interactable state current
 * whenever the screen is enabled. The product names and texts come from ShopPreset 1 to 4. Below them the items show
 * their counts from ItemData, and a signboard (Kanban) can be used from here: it is spent and
 * starts the customer rush through observerEvent.KanbanEffectStart, which TimeSystem and
 * BGCanvasSystem run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroVio
{
    public class ShopUI : IUserInterface
    {
        private Text kanbanCount;
        private Text coffeeBeanCount;
        private Text cakeCount;
        private Button useKanbanButton;

        public ShopUI() { }

        public override void Initialize(GameObject canvas)
        {
            rootUI = canvas.transform.Find("ShopUI").gameObject;
            Transform group = rootUI.transform.Find("UIGroup");

            // 內購商品
            SetProduct(group.Find("Products/CatCafeSet"), 1);
            SetProduct(group.Find("Products/RemoveAds"), 2);
            SetProduct(group.Find("Products/NoBoss"), 3);
            SetProduct(group.Find("Products/AddTap"), 4);

            // 貓幣
            SetCatMoneyPack(group.Find("CatMoney/Pack50"), 50);
            SetCatMoneyPack(group.Find("CatMoney/Pack120"), 120);
            SetCatMoneyPack(group.Find("CatMoney/Pack225"), 225);
            SetCatMoneyPack(group.Find("CatMoney/Pack500"), 500);

            // 道具
            kanbanCount = SetItem(group.Find("Items/Kanban"), 1, RewardType.Kanban);
            coffeeBeanCount = SetItem(group.Find("Items/CoffeeBean"), 2, RewardType.CoffeeBean);
            cakeCount = SetItem(group.Find("Items/Cake"), 3, RewardType.Cake);

            useKanbanButton = group.Find("Items/Kanban/UseBtn").GetComponent<Button>();
            useKanbanButton.onClick.AddListener(UseKanban);

            SetBGCloseButton();

            Hide(false);
        }

        /// <summary>
        /// The IAPModel's own checks run on enable, so showing the screen refreshes the prices and
        /// owned marks; the item counts are redrawn here.
        /// </summary>
        public override void Show(bool FadeIn = false, bool moveUp = false)
        {
            base.Show(FadeIn, moveUp);
            UpdateItems();
        }

        private void SetProduct(Transform product, int shopPresetID)
        {
            ShopPreset preset = Preset<ShopPreset>.Find(shopPresetID);
            product.Find("Name").GetComponent<Text>().text = preset.name;
            product.Find("Introduction").GetComponent<Text>().text = preset.introduction;
        }

        private void SetCatMoneyPack(Transform pack, int count)
        {
            pack.Find("Name").GetComponent<Text>().text = string.Format(Preset<SystemPreset>.Find(56).text, count.ToString());
        }

        private Text SetItem(Transform item, int itemPresetID, RewardType type)
        {
            ItemPreset preset = Preset<ItemPreset>.Find(itemPresetID);
            item.Find("Name").GetComponent<Text>().text = preset.name;
            item.Find("Introduction").GetComponent<Text>().text = preset.introduction;
            Image icon = item.Find("Icon").GetComponent<Image>();
            icon.sprite = MonoInstance<MainManager>.GetInstance().Factory.GetRewardSprite(type, icon);
            return item.Find("Count").GetComponent<Text>();
        }

        private void UpdateItems()
        {
            ItemData itemData = MonoInstance<GameManager>.GetInstance().SaveSystem.itemData;
            kanbanCount.text = itemData.Kanban.ToString();
            coffeeBeanCount.text = itemData.CoffeeBeans.ToString();
            cakeCount.text = itemData.Cake.ToString();
            useKanbanButton.interactable = itemData.Kanban > 0;
        }

        private void UseKanban()
        {
            Singleton<AudioController>.Instance.PlayOneShot("SE12");
            SaveSystem saveSystem = MonoInstance<GameManager>.GetInstance().SaveSystem;

            saveSystem.AddKanban(-1);
            UpdateItems();
            // Back to the café, so the rush of customers is seen.
            MonoInstance<MainManager>.GetInstance().OpenUI(UIState.eCharacterUI);
            MonoInstance<MainManager>.GetInstance().observerEvent.KanbanEffectStart.Notify();
        }
    }
}
