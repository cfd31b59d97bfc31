/*
 * Lists the card box extension shop offers and runs their purchase. Refresh fills pooled entry
 * views from the master shop list. A tap on an entry must pass a box-size check and an orb-balance
 * check before a confirm dialog appears. Confirming sends a shop/buy request, and its result
 * handler merges the returned data into the user model and redraws the list. apiController is
 * fetched in Initialize and must be set before any purchase is confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_CardBoxExtensionController : AUIMenuEventListener
{
	[SerializeField]
	UICardBoxExtensionEntry entryPrefab;

	[SerializeField]
	Transform entryHolder;

	[SerializeField]
	Text maxCardBox;

	APIGenericController apiController;

	/// <summary>
	/// Entries currently shown; cleared and refilled on every Refresh.
	/// </summary>
	List<UICardBoxExtensionEntry> entries = new List<UICardBoxExtensionEntry>();

	PoolSystem<UICardBoxExtensionEntry> entryPool = new PoolSystem<UICardBoxExtensionEntry>();

	public override UnityEngine.Coroutine Initialize()
	{
		apiController = GetComponent<APIGenericController>();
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

	/// <summary>
	/// Resets the list and shows the current inventory size in maxCardBox, then takes one pooled
	/// entry per extension shop; each model carries only the shop ID. The handler is removed before
	/// it is added so a reused pooled entry never holds two subscriptions.
	/// </summary>
	void Refresh()
	{
		GenerateEntries();
		entries.Clear();
		entryPool.DeactivateAll();
		maxCardBox.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize().ToString();
		foreach(Models.MasterData_Shop currentShop in MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetCardBoxExtensionShopList)
		{
			UICardBoxExtensionEntry currentEntry = entryPool.Get();
			Models.Shop_Model model = new Models.Shop_Model();
			model.shopID = currentShop.shop_id;
			currentEntry.Initialize(model);
			currentEntry.OnTapEntry -= OnTap_Entry;
			currentEntry.OnTapEntry += OnTap_Entry;
			entries.Add(currentEntry);
			currentEntry.gameObject.SetActive( true );
		}
	}

	void GenerateEntries()
	{
		int targetCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetCardBoxExtensionShopList.Count;
		entryPool.GeneratePoolFromPrefab(entryPrefab, targetCount, entryHolder);
	}

	void OnTap_Entry(UIEntry<Models.Shop_Model> entry)
	{
		var it = MonoSingleton<WebModelData>.GetInstance;
		var mit = it.MasterData.Items;
		// The cap passed in is the max_count of the CardInventoryMax item master entry.
		if ( !AbleToCallAPI_ConditionCardBoxSize((int)mit.GetItemForItemID( Models.MasterData_Item.Items.CardInventoryMax ).max_count, entry.Model) )
		{
			string dialog_word = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_AlreadyLimit"));
			DialogManager.OpenDialog_OK(dialog_word, null);
			return;
		}

		int need_num = entry.Model.MasterShop.consume_num; 
		if ( !AbleToCallAPI_ConditionOrb( need_num ) )
		{
			string dialog_word = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_NotEnoughOrb"), need_num);
			DialogManager.OpenDialog_YESNO(dialog_word, OpenDialog_PurchaseOrb, null);
			return;
		}

		string dialog_text = entry.Model.MasterShop.description + "\n" + string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Ready"), entry.Model.MasterShop.consume_num );
		// The result handler is subscribed only on confirm and removes itself when called, so each
		// request gets one callback; num is always 1.
		DialogManager.OpenDialog_YESNO(Localization.Get("Generic_Dialog_Title"), dialog_text, () =>
		{
			apiController.OnReceivedApiResult += OnReceivedApiResult;
			Hashtable data = new Hashtable();
			data.Add("shop_id", entry.Model.shopID);
			data.Add("num", 1);
			apiController.LaunchRequest("shop/buy", data);
		}, null);
	}

	void OnReceivedApiResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		apiController.OnReceivedApiResult -= OnReceivedApiResult;

		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			UpdateUserInfo(data);
			int size = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
			string message = string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Result"), size);
			// Refresh runs when the result dialog is closed, rebuilding entries from the updated
			// model.
			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(message, Refresh);
		}
	}

	private void UpdateUserInfo(Hashtable data)
	{
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
	}

	bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount)
	{
		// Free and paid orbs are added together, so a price of 5 passes with 2 free plus 3 paid.
		int orbCount =
			MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem)+
			MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem);

		if (orbCount >= nessesaryOrbCount)
			return true;
		return false;
	}

	bool AbleToCallAPI_ConditionCardBoxSize(int cardBoxSizeLimit, Models.Shop_Model model)
	{
		int nowCardBoxSize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
		// Only the first shop object is read, for the number of slots one purchase adds; with no
		// shop object the purchase is refused and the caller shows the already-at-limit dialog.
		var list = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.GetShopObjectsForShopID( model.shopID );
		if ( list.Count <= 0 )
			return false;
		int nextCardBoxSize = nowCardBoxSize + list[0].num;

		// APIに保持数を送っているので、残りの保持上限数が0であってもAPIの実行を可能にしていましので、分岐を変更
		if ( nextCardBoxSize < cardBoxSizeLimit + 1 )
			return true;
		return false;
	}

	void OpenDialog_PurchaseOrb()
	{
		DialogManager.OpenDialog_Shop ();
	}
}
