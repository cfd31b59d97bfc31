/*
 * Unity IAP listener that registers products, starts purchases and reports store callbacks to the
 * game. InitializePurchasing hands this object to UnityPurchasing, which later calls OnInitialized
 * or OnInitializeFailed. Purchases then run through BuyProductID, and ProcessPurchase forwards
 * each completed purchase to OnProcessPurchase subscribers, leaving it pending until
 * ConfirmPurchase. The store controller and extension provider are static, so every instance
 * shares the initialized state.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class StoreListener : IStoreListener
{
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    #region IStoreListener functions
    /// <summary>
    /// Set while initialization or a purchase request is outstanding; cleared by the matching
    /// success or failure callback.
    /// </summary>
    public bool IsInitializing { get; private set; }
    public bool IsPurchasing { get; private set; }
    public event System.Action<PurchaseEventArgs> OnProcessPurchase;
    #endregion


    /// <summary>
    /// Returns all items loaded with IAP setting.
    /// </summary>
    public Product[] Products
    {
        // Null until initialization succeeds.
        get
        {
            if (IsInitialized())
            {
                return m_StoreController.products.all;
            }
            return null;
        }
    }


    #region Initiate
    /// <summary>
    /// Returns at once if already initialized. Every item is registered as a Consumable under its
    /// product_id, and IsInitializing stays true until one of the initialization callbacks runs.
    /// </summary>
    public void InitializePurchasing(List<IPurchasableItemModel> newPurchaseProducts)
    {
        if (IsInitialized())
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        List<ProductDefinition> productDefinitions = new List<ProductDefinition>();
        for (var I = 0; I < newPurchaseProducts.Count; I++)
        {
            ProductDefinition productDefinition = new ProductDefinition(newPurchaseProducts[I].product_id, ProductType.Consumable); 
            productDefinitions.Add(productDefinition);
        }

        builder.AddProducts(productDefinitions);

        IsInitializing = true;
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    #endregion

    #region Purchase
    /// <summary>
    /// Does nothing if the store is not initialized or the id is unknown or not purchasable;
    /// IsPurchasing is then left unchanged.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase)
            {
                IsPurchasing = true;
                m_StoreController.InitiatePurchase(product);
            }
        }
    }
    #endregion

    #region Restore
    /// <summary>
    /// Apple platforms only.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Runs only on iPhone and macOS players, and the restore result callback is ignored.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(result => { });
        }
    }
    #endregion

    #region IStoreListener
    /// <summary>
    /// Stores the controller and extensions that IsInitialized and the purchase methods rely on.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        IsInitializing = false;
    }

    /// <summary>
    /// Three reasons show a localized OK dialog; any other reason only clears IsInitializing.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        switch (error)
        {
            case InitializationFailureReason.PurchasingUnavailable:
                {
                    // Purchasing set as not enabled in build
                    // Cannot load any products
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PURCHASING_UNAVAILABLE"), null);
                }
                break;

            case InitializationFailureReason.NoProductsAvailable:
                {
                    // No products available for purchase
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_NO_PRODUCTS"), null);
                }
                break;

            case InitializationFailureReason.AppNotKnown:
                {
                    // The app bundle ID is not recognized by the store
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_UNKNOWN_APP"), null);
                }
                break;
        }

        IsInitializing = false;
    }

    /// <summary>
    /// Returning Pending keeps the transaction open with the store until ConfirmPurchase confirms
    /// it, so subscribers can finish their own handling first. With no subscribers the purchase
    /// stays pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        IsPurchasing = false;

        if (OnProcessPurchase != null)
        {
            OnProcessPurchase(args);
        }

        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Each listed reason except UserCancelled opens a localized OK dialog and is logged as an
    /// error, while a cancel is silent. A reason not listed gets no dialog but is still logged,
    /// since isFailed starts true.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        bool isFailed = true;

        switch (failureReason)
        {
            case PurchaseFailureReason.ExistingPurchasePending:
                {
                    // A product purchase is already in progress.
                    // Only one product purchase at a time is allowed.
                    // Check Product.hasReceipt when PurchasingProcessResult.Pending is returned
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_EXISTING_PURCHASE_PENDING"), null);
                }
                break;
            case PurchaseFailureReason.PaymentDeclined:
                {
                    // Payment declined for a reason other than those handled by
                    // other PurchaseFailureReason values.
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PAYMENT_DECLINED"), null);
                }
                break;
            case PurchaseFailureReason.ProductUnavailable:
                {
                    // Requested product is not available for purchase
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PRODUCT_UNAVAILABLE"), null);
                }
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                {
                    // IAP is disabled in device settings
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_PURCHASING_UNAVAILABLE"), null);
                }
                break;
            case PurchaseFailureReason.SignatureInvalid:
                {
                    // Could not verify signature of the transaction's receipt
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_SIGNATURE_INVALID"), null);
                }
                break;
            case PurchaseFailureReason.Unknown:
                {
                    // Fallback for error cases not covered elsewhere
                    DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_UNKNOWN"), null);
                }
                break;

            case PurchaseFailureReason.UserCancelled:
                {
                    // User cancelled the purchase, for example in the platform's
                    // overlay purchase UI or after an interstitial prompt to sign in.
                    isFailed = false;
                }
                break;
        }

        string logMessage = string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
        if (isFailed)
        {
            Debug.LogError(logMessage);
        }

        // Cleared for every reason, including ones without a dialog.
        IsPurchasing = false;
    }
    #endregion

    /// <summary>
    /// Completes a purchase that ProcessPurchase left pending. A null product is ignored, and the
    /// controller set in OnInitialized must exist.
    /// </summary>
    public void ConfirmPurchase(Product product)
    {
        if (product != null)
        {
            m_StoreController.ConfirmPendingPurchase(product);
        }
    }
}
