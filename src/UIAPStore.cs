using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app store's object. It is kept across game resets, as the store may only be set up once
/// per run. It reads the orb packs from the server, sets up the store with them and buys; a paid
/// purchase is granted by the server (purchase/grant) before it is confirmed to the store.
/// </summary>
public class UIAPStore : MonoBehaviour
{
    private static UIAPStore instance;

    public readonly StoreListener Listener = new StoreListener();

    public List<PurchaseItemModel> Products = new List<PurchaseItemModel>();

    public event System.Action OnPurchaseFinished;

    public static UIAPStore GetInstance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("UIAPStore");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<UIAPStore>();
                instance.Listener.OnProcessPurchase += instance.OnProcessPurchase;
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads the orb packs, then sets up the store with them (once); onLoaded runs with the list.
    /// </summary>
    public void LoadProducts(System.Action onLoaded)
    {
        ApiManager.SendAPI("purchase/list", null, (error, data) =>
        {
            if (error != ApiConstants.RequestErrors.NO_ERROR)
            {
                return;
            }
            Products = (List<PurchaseItemModel>)WebModelBase.ConvertValue(data["products"], typeof(List<PurchaseItemModel>));
            Listener.InitializePurchasing(Products.ConvertAll(p => (IPurchasableItemModel)p));
            onLoaded();
        });
    }

    public void Buy(string productID)
    {
        if (!Listener.IsInitialized())
        {
            Listener.InitializePurchasing(Products.ConvertAll(p => (IPurchasableItemModel)p));
        }
        Listener.BuyProductID(productID);
    }

    private void OnProcessPurchase(PurchaseEventArgs args)
    {
        Hashtable data = new Hashtable();
        data.Add("product_id", args.purchasedProduct.definition.id);
        DialogManager.OpenDialog_LoadingIcon();
        ApiManager.SendAPI("purchase/grant", data, (error, result) =>
        {
            DialogManager.CloseDialog_LoadingIcon();
            if (error != ApiConstants.RequestErrors.NO_ERROR)
            {
                DialogManager.OpenDialog_OK(Localization.Get("ERROR_IAP_UNKNOWN"), null);
                return;
            }
            MonoSingleton<WebModelData>.GetInstance.UserInfos.AddPaidPurchaseItem(System.Convert.ToInt32(result["num"]));
            Listener.ConfirmPurchase(args.purchasedProduct);
            if (OnPurchaseFinished != null)
            {
                OnPurchaseFinished();
            }
        });
    }
}
