/*
 * Runs the gadget box extension shop: each activation lists one pooled entry per extension product
 * and shows the current box size. A tap checks the box limit, then the orb balance, then asks for
 * confirmation before sending a buy request; the result handler merges items, shows the new size
 * and refreshes the list after the dialog closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;
using Models;

public class MainUI_GadgetBoxExtensionController : AUIMenuEventListener {
	[SerializeField]
	private UIGadgetBoxExtensionEntry entryPrefab;
	[SerializeField]
	private Transform entryHolder;
	[SerializeField]
	private Text maxGadgetBox;

	private APIGenericController apiController;
	private List<UIGadgetBoxExtensionEntry> entries = new List<UIGadgetBoxExtensionEntry>();
	private PoolSystem<UIGadgetBoxExtensionEntry> entryPool = new PoolSystem<UIGadgetBoxExtensionEntry>();

    public override Coroutine Initialize()
    {
		apiController = GetComponent<APIGenericController>();
		
		// Pool is sized to the extension product count; Refresh sizes it again each time it runs.
		GenerateEntries();
		
		return null;
	}

	public override void OnMenuActivate()
    {
        base.OnMenuActivate();
		Refresh();
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
    }

	public void OnTap_Contract()
	{
		DialogWebViewController.Open_SCT();
	}

    private void Refresh()
    {
		GenerateEntries();
		
        // Entries are rebuilt from nothing on each refresh, so removing then adding the tap
        // handler keeps one handler per reused entry.
        entries.Clear();
		entryPool.DeactivateAll();

		maxGadgetBox.text = WebModelData.GetInstance.UserInfos.GetGadgetInventorySize().ToString();
        List<MasterData_Shop> gadgetBoxExtensionShopList
            = WebModelData.GetInstance.MasterData.Shops.GetGadgetBoxExtensionShopList;

        foreach (var shop in gadgetBoxExtensionShopList)
        {
			UIGadgetBoxExtensionEntry entry = entryPool.Get();
			Shop_Model shopModel = new Shop_Model();
			shopModel.shopID = shop.shop_id;
			entry.Initialize(shopModel);
			entry.OnTapEntry -= OnTap_Entry;
			entry.OnTapEntry += OnTap_Entry;
			entries.Add( entry );
		    entry.gameObject.SetActive(true);
		}
    }

	void GenerateEntries()
	{
		int numOfEntries = WebModelData.GetInstance.MasterData.Shops.GetGadgetBoxExtensionShopList.Count;
		entryPool.GeneratePoolFromPrefab(entryPrefab, numOfEntries, entryHolder);
	}

    private void OnTap_Entry(UIEntry<Shop_Model> entry)
    {
        string message;

        // 獲得後のガジェットBOXサイズはその次のBOX以下になる?
        if (!AbleToCallAPI_ConditionGadgetBoxSize(
            (int)WebModelData.GetInstance.MasterData.Items.GetItemForItemID(MasterData_Item.Items.GadgetInventoryMax).max_count,
            entry.Model))
        {
            message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_AlreadyLimit"));
            DialogManager.OpenDialog_OK(message);
            return;
        }

        int nessesaryOrbCount = entry.Model.MasterShop.consume_num;
        // Orbs short: offers to open the shop instead.
        if (!AbleToCallAPI_ConditionOrb(nessesaryOrbCount))
        {
            message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_NotEnoughOrb"), nessesaryOrbCount);
            DialogManager.OpenDialog_YESNO(message, OpenDialog_PurchaseOrb);
            return;
        }

        string subMessage
            = entry.Model.MasterShop.description + "\n"
            + string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_Ready"), entry.Model.MasterShop.consume_num);

        DialogManager.OpenDialog_YESNO(
            Localization.Get("Generic_Dialog_Title"),
            subMessage,
            () => {
                // The result handler is attached only on Yes, and detaches itself first, so each
                // request gets one callback.
                apiController.OnReceivedApiResult += OnReceivedApiResult;

                Hashtable postData = new Hashtable();
                postData.Add("shop_id", entry.Model.shopID);
                postData.Add("num", 1);
                apiController.LaunchRequest("shop/buy", postData);
            }
        );
    }

    private void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        apiController.OnReceivedApiResult -= OnReceivedApiResult;

        // On an error nothing is shown or refreshed here.
        if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
        {
            UpdateUserInfo(data);
            int gadgetBoxSize = WebModelData.GetInstance.UserInfos.GetGadgetInventorySize();
            string message = string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_Result"), gadgetBoxSize);

            MainUI_UserInfoController.Refresh();
            // The list refreshes when the OK dialog closes, with the new box size.
            DialogManager.OpenDialog_OK(message, Refresh);
        }
    }

    private void UpdateUserInfo(Hashtable data)
    {
        // userのガジェットBOXをアップデートしてる
        WebModelData.GetInstance.UserInfos.MergeItemsFromHashtable(data);
    }

    // オーブの条件が合っているか
    // true:合っている
    private bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount)
    {
        // Free and paid orbs count together; e.g. 30 free plus 20 paid covers a price of 50.
        int hasOrbCount
            = WebModelData.GetInstance.UserInfos.GetItemCount((MasterData_Item.Items.FreePurchaseItem))
            + WebModelData.GetInstance.UserInfos.GetItemCount((MasterData_Item.Items.PaidPurchaseItem));
        if (hasOrbCount >= nessesaryOrbCount)
            return true;
        return false;
    }

    // ガジェットボックスの条件が合っているか
    // true:合っている
    private bool AbleToCallAPI_ConditionGadgetBoxSize(int gadgetBoxSizeLimit, Shop_Model model)
    {
        // Only the first shop object's num is used as the size increase.
        int hasGadgetBoxSize = WebModelData.GetInstance.UserInfos.GetGadgetInventorySize();
        var shopObjects = WebModelData.GetInstance.MasterData.ShopObjects.GetShopObjectsForShopID(model.shopID);
        if (shopObjects.Count <= 0)  // shopID を使って引っ張ってきてるので、この処理は使ってない
            return false;
        // Allowed only when the new size stays at or below the limit: size 100 plus 10 against
        // limit 110 gives 110 < 111, allowed; limit 105 refuses.
        if (hasGadgetBoxSize + shopObjects[0].num < (gadgetBoxSizeLimit + 1))
            return true;
        return false;
    }

    private void OpenDialog_PurchaseOrb()
    {
        DialogManager.OpenDialog_Shop();
    }

}
