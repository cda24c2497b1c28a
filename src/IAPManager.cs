/*
 * Wraps Unity IAP for the game's shop: Start registers nine products and initializes purchasing,
 * and OnInitialized stores the controller and extension provider in static fields. The Buy methods
 * go through BuyProductID to start a store purchase. The store answers through ProcessPurchase,
 * which grants cat money or saves a one-time unlock and shows a dialog, or through
 * OnPurchaseFailed. Both answers hide the loading UI that BuyProductID shows, so the two
 * notifications stay paired. The price, name and description lookups read store metadata and
 * return empty strings until initialization succeeds.
 */
using SolroVio;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake; if several instances wake, the last one to run Awake is kept.
    /// </summary>
    public static IAPManager Instance { set; get; }

    /// <summary>
    /// Static, so the store connection outlives this component and scene reloads, and Start skips
    /// initialization when it is already set. It stays null until OnInitialized runs, and every
    /// getter and purchase checks it first.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Builds the text as the ISO currency code, a space, then the localized price, e.g. "USD
    /// 0.99"; returns empty while the store is not initialized.
    /// </summary>
    public string GetShopPrice(string shopID)
    {
        if (m_StoreController == null)
        {
            return String.Empty;
        }

        ProductMetadata product = m_StoreController.products.WithID(shopID).metadata;
        var price = String.Format("{0} {1}", product.isoCurrencyCode, product.localizedPrice);

        return price;
    }

    public string GetShopName(string shopID)
    {
        if (m_StoreController == null)
        {
            return String.Empty;
        }

        ProductMetadata product = m_StoreController.products.WithID(shopID).metadata;

        return product.localizedTitle;
    }

    public string GetShopDescription(string shopID)
    {
        if (m_StoreController == null)
        {
            return String.Empty;
        }

        ProductMetadata product = m_StoreController.products.WithID(shopID).metadata;

        return product.localizedDescription;
    }

    /// <summary>
    /// Registers each product ID with its type. The four one-time unlocks are NonConsumable; the
    /// test pack and the four cat money packs are Consumable, so they can be bought repeatedly.
    /// Initialize reports back through OnInitialized or OnInitializeFailed.
    /// </summary>
    private void AddAllProduct()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(CATCAFE_SET_1, ProductType.NonConsumable);
        builder.AddProduct(REVEMOVE_ADS, ProductType.NonConsumable);
        builder.AddProduct(NO_BOSS, ProductType.NonConsumable);
        builder.AddProduct(ADD_TAP, ProductType.NonConsumable);
        builder.AddProduct(PRODUCT_TEST, ProductType.Consumable);
        builder.AddProduct(CATMONEY_50, ProductType.Consumable);
        builder.AddProduct(CATMONEY_120, ProductType.Consumable);
        builder.AddProduct(CATMONEY_225, ProductType.Consumable);
        builder.AddProduct(CATMONEY_500, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyTestShop()
    {
        BuyProductID(PRODUCT_TEST);
    }

    /// <summary>
    /// Maps a pack size to its product ID. Only 50, 120, 225 and 500 match; any other count does
    /// nothing, not even showing the loading UI.
    /// </summary>
    public void BuyCatMoney(int count)
    {
        switch (count)
        {
            case 50:
                BuyProductID(CATMONEY_50);
                break;
            case 120:
                BuyProductID(CATMONEY_120);
                break;
            case 225:
                BuyProductID(CATMONEY_225);
                break;
            case 500:
                BuyProductID(CATMONEY_500);
                break;
        }
    }

    public void BuyCatCafeSet1()
    {
        BuyProductID(CATCAFE_SET_1);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(REVEMOVE_ADS);
    }

    public void BuyNoBoss()
    {
        BuyProductID(NO_BOSS);
    }

    public void BuyAddTap()
    {
        BuyProductID(ADD_TAP);
    }

    /// <summary>
    /// Unity IAP calls this once a purchase is confirmed, and every branch returns Complete, so the
    /// store treats the transaction as finished. Consumables add their amount to cat money. A
    /// one-time product is saved only when the player data flag says it is not yet granted; a
    /// repeat purchase of an owned one completes with no dialog.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_TEST, StringComparison.Ordinal))
        {
            // Each consumable branch formats preset 56 with the amount, then wraps that text in
            // preset 57. For example, CATMONEY_120 adds 120 and feeds 120 into preset 56.
            int count = 10;
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);

            var info = String.Format(Preset<SystemPreset>.Find(56).text, count);
            var msg = String.Format(Preset<SystemPreset>.Find(57).text, info);

            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CATMONEY_50, StringComparison.Ordinal))
        {
            int count = 50;
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);

            var info = String.Format(Preset<SystemPreset>.Find(56).text, count);
            var msg = String.Format(Preset<SystemPreset>.Find(57).text, info);

            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CATMONEY_120, StringComparison.Ordinal))
        {
            int count = 120;
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);

            var info = String.Format(Preset<SystemPreset>.Find(56).text, count);
            var msg = String.Format(Preset<SystemPreset>.Find(57).text, info);

            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CATMONEY_225, StringComparison.Ordinal))
        {
            int count = 225;
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);

            var info = String.Format(Preset<SystemPreset>.Find(56).text, count);
            var msg = String.Format(Preset<SystemPreset>.Find(57).text, info);

            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CATMONEY_500, StringComparison.Ordinal))
        {
            int count = 500;
            MonoInstance<GameManager>.GetInstance().SaveSystem.AddCatMoney(count);

            var info = String.Format(Preset<SystemPreset>.Find(56).text, count);
            var msg = String.Format(Preset<SystemPreset>.Find(57).text, info);

            MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
        }
        else if (String.Equals(args.purchasedProduct.definition.id, CATCAFE_SET_1, StringComparison.Ordinal))
        {
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasCatCafeSet1)
            {
                
            }
            else
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.SaveCatCafeSet1Has();
                // MainManager may not exist in the current scene, so the shop UI refresh is
                // skipped then; the save and the dialog still happen.
                if (MonoInstance<MainManager>.isValid())
                    MonoInstance<MainManager>.GetInstance().observerEvent.ShowShopUI.Notify();
                var msg = String.Format(Preset<SystemPreset>.Find(57).text, Preset<ShopPreset>.Find(1).name);
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, REVEMOVE_ADS, StringComparison.Ordinal))
        {
            // Here the flag works the other way round: IsHasAds true means ads are still on, so
            // the grant happens only in that case.
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAds)
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.RemoveAds();
                if (MonoInstance<MainManager>.isValid())
                    MonoInstance<MainManager>.GetInstance().observerEvent.ShowShopUI.Notify();
                var msg = String.Format(Preset<SystemPreset>.Find(57).text, Preset<ShopPreset>.Find(2).name);
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
            }
            else
            {
                
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, NO_BOSS, StringComparison.Ordinal))
        {
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasNoBoss)
            {
                
            }
            else
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.SaveHasNoBoss();
                if (MonoInstance<MainManager>.isValid())
                    MonoInstance<MainManager>.GetInstance().observerEvent.ShowShopUI.Notify();
                var msg = String.Format(Preset<SystemPreset>.Find(57).text, Preset<ShopPreset>.Find(3).name);
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
            }
        }
        else if (String.Equals(args.purchasedProduct.definition.id, ADD_TAP, StringComparison.Ordinal))
        {
            if (MonoInstance<GameManager>.GetInstance().SaveSystem.playerData.IsHasAddTap)
            {
                
            }
            else
            {
                MonoInstance<GameManager>.GetInstance().SaveSystem.SaveHasAddTap();
                if (MonoInstance<MainManager>.isValid())
                    MonoInstance<MainManager>.GetInstance().observerEvent.ShowShopUI.Notify();
                var msg = String.Format(Preset<SystemPreset>.Find(57).text, Preset<ShopPreset>.Find(4).name);
                MonoInstance<GameManager>.GetInstance().OpenDialog1Button(msg, () => { });
            }
        }
        else
        {
            // The loading UI is hidden here too, since returning Complete ends the purchase that
            // BuyProductID opened.
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Notify();
            Debug.Log(
                String.Format(
                    "ProcessPurchase: FAIL. Unrecognized product: '{0}'",
                    args.purchasedProduct.definition.id));

            return PurchaseProcessingResult.Complete;
        }


        // Every recognized product reaches this point, including owned one-time products that
        // granted nothing, so the loading UI closes after each confirmed purchase.
        MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Notify();
        Debug.Log(
            String.Format(
                "ProcessPurchase: PASS. Product: '{0}'",
                args.purchasedProduct.definition.id));
        return PurchaseProcessingResult.Complete;
    }

    void Awake()
    {
        // Awake runs before any Start in the same scene load, so Instance is set before other
        // components' Start can ask for prices.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Checks the static controller so that a second IAPManager, or one created after a scene
        // reload, does not register the products again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Public so callers can retry after OnInitializeFailed; it does nothing once both the
    /// controller and the extensions are stored.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        this.AddAllProduct();
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Shows the loading UI before looking up the product. If the ID is unknown or not available it
    /// hides the UI at once; otherwise the UI stays up until ProcessPurchase or OnPurchaseFailed
    /// hides it. Nothing happens before initialization.
    /// </summary>
    private void BuyProductID(String productId)
    {
        if (IsInitialized())
        {
            MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIShow.Notify();
            var product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Notify();
            }
        }
        else
        {

        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is started only for iOS and macOS players; on other platforms the call does
        // nothing.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs the result; restored transactions arrive through
            // ProcessPurchase like new ones.
            apple.RestoreTransactions((result) => { Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore."); });
        }
        else
        {

        }
    }

    /// <summary>
    /// Stores both objects, since IsInitialized needs both to be non-null.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Only logs the reason. The controller stays null, so getters return empty strings and
    /// purchases are ignored until InitializePurchasing is called again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Hides the loading UI shown by BuyProductID, because ProcessPurchase does not run for a
        // failed purchase.
        MonoInstance<MainManager>.GetInstance().observerEvent.LoadUIHide.Notify();
        Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// These IDs must match the products set up in the store and the strings IAPModel switches on.
    /// The number in each CATMONEY name is the amount ProcessPurchase grants.
    /// </summary>
    private static string PRODUCT_TEST = "test_30";

    private static string CATCAFE_SET_1 = "catcafe_set_1_formal";
    private static string REVEMOVE_ADS = "remove_ads_formal";
    private static string NO_BOSS = "no_boss_formal";
    private static string ADD_TAP = "three_customer";

    private static string CATMONEY_50 = "catmoney_1_formal";
    private static string CATMONEY_120 = "catmoney_2_formal";
    private static string CATMONEY_225 = "catmoney_3_formal";
    private static string CATMONEY_500 = "catmoney_4_formal";
}
