/*
 * Drives one shop button. shopID names the product, and each time the object is enabled
 * CheckShopState asks the save data whether it is owned. From that and MainManager's network flag,
 * it sets the price label, the button state and the sold marker. The Buy methods show a dialog
 * when offline; otherwise they forward to IAPManager and then call RestorePurchases.
 */
using SolroVio;
using UnityEngine;
using UnityEngine.UI;

public class IAPModel : MonoBehaviour {

    public Text priceText;
    public GameObject isSlae;
    /// <summary>
    /// Empty leaves the button and label untouched; it must be one of IAPManager's product IDs for
    /// a price to show.
    /// </summary>
    public string shopID = string.Empty;
    private Button buyBtn;

    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable buyBtn is still null and
    /// SetShopBtn returns early. Start repeats the button update once the Button is found.
    /// </summary>
    void Start()
    {
        buyBtn = GetComponent<Button>();
         
        if (shopID.Length > 0)
        {
            var hasShop = IsShopHas();

            SetShopBtn(hasShop);
        }
    }

    /// <summary>
    /// For remove_ads_formal, owning means IsHasAds is false. Consumable and unknown IDs fall
    /// through the switch and count as not owned.
    /// </summary>
    bool IsShopHas()
    {
        var hasShop = false;

        if (shopID.Length > 0)
        {
            switch (shopID)
            {
                case "catcafe_set_1_formal":
                    hasShop = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasCatCafeSet1;
                    break;
                case "remove_ads_formal":
                    hasShop = !MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAds;
                    break;
                case "no_boss_formal":
                    hasShop = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasNoBoss;
                    break;
                case "three_customer":
                    hasShop = MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAddTap;
                    break;
            }
        }

        return hasShop;
    }

    void OnEnable()
    {
        CheckShopState();
    }

    private void CheckShopState()
    {
        if (shopID.Length > 0)
        {
            var hasShop = IsShopHas();
            
            SetPriceText(hasShop);

            SetShopBtn(hasShop);

            SetSlaeImage(hasShop);
        }
    }

    void SetPriceText(bool hasShop)
    {
        if (priceText == null)
        {
            return;
        }

        // An owned product shows preset 55. Online, the label shows the store price, which is
        // empty if the store has not initialized. Offline, it shows preset 59.
        if (hasShop)
        {
            priceText.text = Preset<SystemPreset>.Find(55).text;
        }
        else if (ConnectionNetwork())
        {
            priceText.text = IAPManager.Instance.GetShopPrice(shopID);
        }
        else
        {
            priceText.text = Preset<SystemPreset>.Find(59).text;
        }
    }

    void SetShopBtn(bool hasShop)
    {
        if (buyBtn == null)
        {
            return;
        }

        // Offline, the button is disabled whatever the state; online, it is enabled only while the
        // product is not owned.
        if (ConnectionNetwork())
        {
            buyBtn.interactable = !hasShop;
        }
        else
        {
            buyBtn.interactable = false;
        }
    }

    void SetSlaeImage(bool hasShop)
    {
        if (isSlae == null)
        {
            return;
        }

        isSlae.SetActive(hasShop);
    }

    /// <summary>
    /// Offline, the purchase is blocked and preset 53 is shown. The RestorePurchases call after the
    /// buy does something only on iOS and macOS.
    /// </summary>
    public void BuyTestShop() {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyTestShop();
        IAPManager.Instance.RestorePurchases();
    }

    /// <summary>
    /// count is passed on unchanged; IAPManager ignores sizes other than 50, 120, 225 and 500.
    /// </summary>
    public void BuyCatMoney(int count)
    {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }
        IAPManager.Instance.BuyCatMoney(count);
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyCatCafeSet1()
    {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }

        IAPManager.Instance.BuyCatCafeSet1();
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyRemoveAds()
    {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }

        IAPManager.Instance.BuyRemoveAds();
        IAPManager.Instance.RestorePurchases();
        
    }

    public void BuyNoBoss()
    {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }

        IAPManager.Instance.BuyNoBoss();
        IAPManager.Instance.RestorePurchases();
    }

    public void BuyAddTap()
    {
        if (!ConnectionNetwork())
        {
            MonoInstance<MainManager>.GetInstance().OpenDialog1Msg(Preset<SystemPreset>.Find(53).text);
            return;
        }

        IAPManager.Instance.BuyAddTap();
        IAPManager.Instance.RestorePurchases();
    }

    /// <summary>
    /// Reads the flag MainManager keeps; every price, button and purchase decision in this class
    /// depends on it.
    /// </summary>
    bool ConnectionNetwork()
    {
        return MonoInstance<MainManager>.GetInstance().ConnectionNetwork;
    }
}
