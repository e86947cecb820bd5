/*
 * Manages the single non-consumable remove-ads purchase through Unity IAP and turns it into two
 * flags the rest of the game reads: hasNoAdsIAP and displayAds. Init creates the lazily built
 * singleton and starts store initialization. OnInitialized then reconciles the store receipt with
 * the "NoAdsIAP" PlayerPrefs key, and ProcessPurchase validates new or restored receipts locally
 * before setting that key. Every write to that key is followed by UnvalidateIntegrity,
 * UpdateStatus and Save, so the cached "Integrity" value is recomputed for the new ownership
 * state. isPurchasing marks a purchase begun with BuyIAP that is still pending, and only such a
 * purchase is reported to KPI as revenue.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAP : MonoBehaviour, IStoreListener
{
    private static string REMOVE_ADS_ID = "com.pelnerix.kingtongue.removeads";

    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Backing field of instance, filled on first access rather than by placing the component in a
    /// scene.
    /// </summary>
    private static IAP s_intance;

    public static IAP instance
    {
        get
        {
            // The first access creates a new GameObject carrying this component and keeps it
            // across scene loads, so later accesses return the same object.
            if (s_intance == null)
            {
                s_intance = new GameObject().AddComponent<IAP>();
                s_intance.gameObject.name = "IAP";
                DontDestroyOnLoad(s_intance.gameObject);
            }
            return s_intance;
        }
    }
    public static void Init()
    {
        instance.InitializePurchasing();
    }

    public bool isPurchasing { get; private set; }
    public bool isRestoring { get; private set; }

    public bool hasNoAdsIAP { get; private set; }
    public bool displayAds { get; private set; }

    /// <summary>
    /// Deleting the key makes the next UpdateStatus recompute integrity from Application.genuine
    /// instead of reusing the stored value.
    /// </summary>
    public static void UnvalidateIntegrity()
    {
        PlayerPrefs.DeleteKey("Integrity");
    }

    /// <summary>
    /// Derives both flags from PlayerPrefs alone, without querying the store. Ownership comes from
    /// "NoAdsIAP" being 1, or from "OriginalApplicationVersion" being exactly "1", which
    /// KingTongueMain.CheckReceipt stores on iOS.
    /// </summary>
    public void UpdateStatus()
    {
        hasNoAdsIAP = PlayerPrefs.HasKey("NoAdsIAP") && PlayerPrefs.GetInt("NoAdsIAP") == 1;
        if (!hasNoAdsIAP && PlayerPrefs.HasKey("OriginalApplicationVersion")
            && string.Equals(PlayerPrefs.GetString("OriginalApplicationVersion"), "1"))
        {
            hasNoAdsIAP = true;
        }
        Debug.Log(string.Format("[IAP] UpdateStatus: hasNoAdsIAP = {0}", hasNoAdsIAP));
        if (hasNoAdsIAP)
        {
            int integrity;
            // Integrity is computed once and then cached: 0 when a genuine check is available and
            // reports a non-genuine build, otherwise 1. For example, an owner on a platform
            // without a genuine check gets 1, so displayAds is false, while an owner whose check
            // fails gets 0 and still sees ads.
            if (!PlayerPrefs.HasKey("Integrity"))
            {
                integrity = Application.genuineCheckAvailable && !Application.genuine ? 0 : 1;
                PlayerPrefs.SetInt("Integrity", integrity);
            }
            else
            {
                integrity = PlayerPrefs.GetInt("Integrity");
            }
            displayAds = integrity != 1;
        }
        else
        {
            // Anyone without ownership always gets ads.
            displayAds = true;
        }
        Debug.Log(string.Format("[IAP] UpdateStatus: displayAds = {0}", displayAds));
    }

    private void InitializePurchasing()
    {
        // Runs before the asynchronous store initialization, so the flags reflect the last saved
        // state while the store is not ready yet.
        UpdateStatus();

        Debug.Log("[IAP] Initializing");
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(REMOVE_ADS_ID, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Called by Unity IAP after Initialize succeeds; the controller and extensions stored here are
    /// what IsInitialized checks.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[IAP] OnInitialized");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        Product product = controller.products.WithID(REMOVE_ADS_ID);
        if (product != null)
        {
            Debug.Log(string.Format("[IAP] OnInitialized: HasReceipt : {0}", product.hasReceipt));
            int hasReceipt = product.hasReceipt ? 1 : 0;
            // Rewrites the key when it is missing or disagrees with the receipt, so a receipt that
            // is no longer present sets it to 0; ownership can still remain through
            // "OriginalApplicationVersion".
            if (!PlayerPrefs.HasKey("NoAdsIAP") || PlayerPrefs.GetInt("NoAdsIAP") != hasReceipt)
            {
                PlayerPrefs.SetInt("NoAdsIAP", product.hasReceipt ? 1 : 0);
                UnvalidateIntegrity();
                UpdateStatus();
                PlayerPrefs.Save();
            }
            else
            {
                // The key already matches, so only the flags are recomputed and the cached
                // integrity is kept.
                UpdateStatus();
            }
        }
        else
        {
            Debug.Log("[IAP] OnInitialized: IAP not found.");
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("[IAP] OnInitializeFailed : " + error);
    }

    /// <summary>
    /// Both references are set together only in OnInitialized. Before that, BuyIAP and
    /// RestorePurchases just log and return.
    /// </summary>
    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyIAP()
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(REMOVE_ADS_ID);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("[IAP] Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
                // Cleared again in ProcessPurchase or OnPurchaseFailed.
                isPurchasing = true;
            }
            else
            {
                Debug.Log("[IAP] BuyIAP: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("[IAP] BuyIAP FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("[IAP] RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore is only wired for Apple platforms. Its callback only clears isRestoring;
        // restored products arrive through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            isRestoring = true;
            Debug.Log("[IAP] RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("[IAP] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                isRestoring = false;
            });
        }
        else
        {
            Debug.Log("[IAP] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Called by Unity IAP for each delivered transaction, including restored ones.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, REMOVE_ADS_ID, StringComparison.Ordinal))
        {
            bool validPurchase = true;
            // Validation uses the GooglePlayTangle and AppleTangle data together with the app
            // identifier; Validate throws IAPSecurityException for a receipt that fails the check.
            CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
                // Once the receipt parses, the purchase counts only if one of its entries carries
                // the remove-ads product ID. For example, a receipt listing only other IDs leaves
                // validPurchase false.
                validPurchase = false;
                Debug.Log("[IAP] ProcessPurchase: PASS. Receipt is valid.");
                foreach (IPurchaseReceipt purchase in result)
                {
                    Debug.Log("[IAP] ProcessPurchase: productID : " + purchase.productID);
                    Debug.Log("[IAP] ProcessPurchase: purchaseDate : " + purchase.purchaseDate);
                    Debug.Log("[IAP] ProcessPurchase: transactionID : " + purchase.transactionID);
                    if (string.Equals(purchase.productID, REMOVE_ADS_ID, StringComparison.Ordinal))
                        validPurchase = true;
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("[IAP] ProcessPurchase: FAIL. Invalid receipt.");
                validPurchase = false;
            }
            if (validPurchase)
            {
                Debug.Log(string.Format("[IAP] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // Restored transactions arrive with isPurchasing false, so only a purchase started
                // by BuyIAP is reported to analytics.
                if (isPurchasing)
                    KPI.IapPurchased(args.purchasedProduct.definition.id, (double)args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.transactionID);

                PlayerPrefs.SetInt("NoAdsIAP", 1);
                UnvalidateIntegrity();
                UpdateStatus();
                PlayerPrefs.Save();
            }
        }
        else
        {
            Debug.Log(string.Format("[IAP] ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned on every path, including invalid receipts and unknown products, so
        // no transaction is left pending.
        isPurchasing = false;

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Clearing the flag here stops a later restore, which also arrives through ProcessPurchase,
    /// from being reported as a purchase.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("[IAP] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        isPurchasing = false;
    }
}
