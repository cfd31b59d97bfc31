/*
 * Lists the point-exchange offers of the selected event and runs an exchange when one is tapped.
 * Three pools, one each for gadget, item and character offers, are sized once in GenerateEntries
 * and refilled by Refresh through SettingList, which leaves out offers that are out of period or
 * used up. OnTap_Entry checks event state and holding limits, opens a confirm dialog and sends a
 * shop/buy request. OnReceivedResult then updates the locally stored exchange count and user data
 * and calls Refresh again. The fields exchangeItemName and shop_id carry the pending exchange from
 * the confirm callback to the result handler and are reset on every outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class EventType01_ExchangeManager : EventExchangeBase
{
	/// <summary>
	/// Entries placed in the current pass; cleared at the start of every Refresh.
	/// </summary>
	private List<EventUIExchangePointEntry> entries = new List<EventUIExchangePointEntry>();

	private PoolSystem<EventUIExchangePointEntry> entryPoolForEventItemReward = new PoolSystem<EventUIExchangePointEntry>();

	private PoolSystem<EventUIExchangePointEntry> entryPoolForEventGadgetReward = new PoolSystem<EventUIExchangePointEntry>();

	private PoolSystem<EventUIExchangePointEntry> entryPoolForEventCharaReward = new PoolSystem<EventUIExchangePointEntry>();

	[SerializeField]
	private EventUIExchangePointEntry entryPrefab;

	[SerializeField]
	private Transform entryItemHolder;

	[SerializeField]
	private Text HeroMedal;

	/// <summary>
	/// Taken from the same GameObject in Initialize, so Initialize must run before any tap can send
	/// a request.
	/// </summary>
	private APIGenericController apiController;

	/// <summary>
	/// Name and shop id of the pending exchange: set when the request is sent, then read by
	/// OnReceivedResult for the result dialog and the stored count.
	/// </summary>
	private string exchangeItemName = string.Empty;

	private int shop_id;

	public override void Initialize()
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
		apiController = GetComponent<APIGenericController>();
		GenerateEntries();
	}

	public override void Create()
	{
		Refresh();
	}

	private void Refresh()
	{
		// Pools are built only on the first call; later calls find them initialized and skip the
		// build.
		GenerateEntries();
		entries.Clear();
		entryPoolForEventGadgetReward.DeactivateAll();
		// Each pool is deactivated before it is refilled, so rows left out in this pass do not
		// stay visible from the last one; SettingList returns the same pool it was given.
		entryPoolForEventGadgetReward = SettingList(MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForGadget, MonoSingleton<EventManager>.GetInstance.NowSelectEventID), entryPoolForEventGadgetReward);
		entryPoolForEventItemReward.DeactivateAll();
		entryPoolForEventItemReward = SettingList(MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForItem, MonoSingleton<EventManager>.GetInstance.NowSelectEventID), entryPoolForEventItemReward);
		entryPoolForEventCharaReward.DeactivateAll();
		entryPoolForEventCharaReward = SettingList(MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForChara, MonoSingleton<EventManager>.GetInstance.NowSelectEventID), entryPoolForEventCharaReward);
		HeroMedal.text = string.Format("{0}", MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID));
	}

	private PoolSystem<EventUIExchangePointEntry> SettingList(List<MasterData_Shop> shoplist, PoolSystem<EventUIExchangePointEntry> entryPool)
	{
		// Sorts the given list in place, ascending by sort, so rows follow master order.
		shoplist.Sort((MasterData_Shop a, MasterData_Shop b) => a.sort - b.sort);
		foreach (MasterData_Shop item in shoplist)
		{
			EventUIExchangePointEntry entry = entryPool.Get();
			bool flag = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.CurrentPeriodCheck(item.shop_id);
			// An offer is skipped when it has a limit and the locally stored count has reached it,
			// or when its period check fails. A max_cnt of 0 means no limit: max_cnt 3 with a
			// stored count of 3 skips the row, while max_cnt 0 never does.
			if ((item.max_cnt != 0 && PlayerPrefsHelper.GetLimitExchangeItem(item.shop_id) >= item.max_cnt) || !flag)
			{
				continue;
			}
			Shop_Model shop_Model = new Shop_Model();
			shop_Model.shopID = item.shop_id;
			entry.Initialize(shop_Model);
			// Pool objects are reused across refreshes, so the handler is removed before it is
			// added to keep one subscription per entry.
			entry.OnTapEntry -= OnTap_Entry;
			entry.OnTapEntry += OnTap_Entry;
			entries.Add(entry);
			entry.gameObject.SetActive(value: true);
		}
		return entryPool;
	}

	private void GenerateEntries()
	{
		// Each pool is sized to the number of offers of its type for the event selected at the
		// first call; the size is not changed afterwards.
		if (!entryPoolForEventCharaReward.IsInitialized)
		{
			int charaOfferCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForChara, MonoSingleton<EventManager>.GetInstance.NowSelectEventID).Count;
			entryPoolForEventCharaReward.GeneratePoolFromPrefab(entryPrefab, charaOfferCount, entryItemHolder);
		}
		if (!entryPoolForEventItemReward.IsInitialized)
		{
			int itemOfferCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForItem, MonoSingleton<EventManager>.GetInstance.NowSelectEventID).Count;
			entryPoolForEventItemReward.GeneratePoolFromPrefab(entryPrefab, itemOfferCount, entryItemHolder);
		}
		if (!entryPoolForEventGadgetReward.IsInitialized)
		{
			int gadgetOfferCount = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.GetEventExchangePoint(MasterData_Shop.ShopType.Shop_EventExchangePointForGadget, MonoSingleton<EventManager>.GetInstance.NowSelectEventID).Count;
			entryPoolForEventGadgetReward.GeneratePoolFromPrefab(entryPrefab, gadgetOfferCount, entryItemHolder);
		}
	}

	private void OnTap_Entry(UIEntry<Shop_Model> entry)
	{
		// Taps while the event is closed only show the close dialog.
		if (!MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen())
		{
			MonoSingleton<EventManager>.GetInstance.OpenEventCloseDialog();
			return;
		}
		// Point balance after paying this offer's cost, shown in the confirm text; for example 500
		// held and a cost of 120 gives 380.
		int pointsAfterExchange = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID) - entry.Model.MasterShop.consume_num;
		MasterData_ShopObject masterData_ShopObject = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.ShopObjects.Find((MasterData_ShopObject x) => x.shop_id == entry.Model.MasterShop.shop_id);
		// When no shop object matches the shop id, the tap does nothing.
		if (masterData_ShopObject != null)
		{
			if (masterData_ShopObject.ObjectType == ApiConstants.ObjectTypes.Item)
			{
				MasterData_Item itemForItemID = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(masterData_ShopObject.object_id);
				if (itemForItemID == null)
				{
					return;
				}
				// Item rewards with a positive max_count are refused when the held count plus the
				// reward amount would pass it. For example, max_count 99, 98 held and a reward of
				// 2 gives 100, which opens the limit dialog.
				if (itemForItemID.max_count > 0 && (long)(MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(itemForItemID.Item) + masterData_ShopObject.num) > itemForItemID.max_count)
				{
					DialogManager.OpenDialog_OK(Localization.Get("Shop_ExchangePoint_Dialog_HavingLimit"), null);
					return;
				}
			}
			// The point name falls back to scene text unless an item whose id equals the event id
			// exists.
			MasterData_Item eventPointItem = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.Items.Find((MasterData_Item x) => x.item_id == MonoSingleton<EventManager>.GetInstance.NowSelectEventID);
			string pointName = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("EventPoint_Name"));
			if (eventPointItem != null)
			{
				pointName = eventPointItem.name;
			}
			string info = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("Event_ExchangePoint_Dialog_Ready"), pointName, entry.Model.MasterShop.consume_num, pointsAfterExchange);
			// Opens the confirm dialog. Only its confirm callback subscribes to the result, sends
			// shop/buy for one unit and records the pending exchange.
			Action action = delegate
			{
				DialogManager.OpenDialog_ConfirmReward(masterData_ShopObject, info, delegate
				{
					apiController.OnReceivedApiResult += OnReceivedResult;
					Hashtable hashtable = new Hashtable();
					hashtable.Add("shop_id", entry.Model.shopID);
					hashtable.Add("num", 1);
					apiController.LaunchRequest("shop/buy", hashtable);
					exchangeItemName = RewardInfo.GetRewardName(masterData_ShopObject);
					shop_id = entry.Model.shopID;
				});
			};
			if (masterData_ShopObject.ObjectType == ApiConstants.ObjectTypes.Ticket)
			{
				// Ticket rewards are refused when rare lessons plus unused tickets plus the reward
				// amount exceed 3; for example 2 + 1 + 1 gives 4 and opens the limit dialog.
				// Otherwise a warning dialog runs the confirm step on OK.
				if (MonoSingleton<WebModelData>.GetInstance.UserInfos.GetRareLessons().Length + MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUnUsedTickets().Length + masterData_ShopObject.num > 3)
				{
					DialogManager.OpenDialog_OK(Localization.Get("Shop_ExchangePoint_Dialog_HavingLimit"), null);
				}
				else
				{
					DialogManager.OpenDialog_OK(Localization.Get("Shop_ExchangePoint_Dialog_Get_Ticket") + Localization.Get("Shop_ExchangePoint_Dialog_Warning"), action);
				}
			}
			else
			{
				action();
			}
		}
	}

	private void OnReceivedResult(ApiConstants.RequestErrors errorCode, Hashtable data)
	{
		// Unsubscribes first so each sent request is handled once and later results from the
		// shared controller do not reach this handler.
		apiController.OnReceivedApiResult -= OnReceivedResult;
		List<MasterData_Shop> shops = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.shops;
		if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
		{
			// The stored exchange count is raised only for offers that have a limit; for example a
			// stored count of 1 becomes 2.
			int num = PlayerPrefsHelper.GetLimitExchangeItem(shop_id) + 1;
			foreach (MasterData_Shop item in shops)
			{
				if (item.shop_id == shop_id && item.max_cnt != 0)
				{
					PlayerPrefsHelper.SetLimitExchangeItem(shop_id, num);
					break;
				}
			}
			// Merges the response into user data before Refresh, so the rows and point text use
			// the new values.
			UpdateUserInfo(data, shop_id);
			string info = string.Format(Localization.Get("Shop_ExchangePoint_Dialog_Result"), exchangeItemName);
			exchangeItemName = string.Empty;
			shop_id = 0;
			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(info, null);
			Refresh();
		}
		else if (errorCode == ApiConstants.RequestErrors.ERROR_OVER_MAX_LIMIT)
		{
			// The server reported the limit as reached, so the stored count is set to max_cnt,
			// which makes SettingList leave the row out on the following Refresh.
			foreach (MasterData_Shop item2 in shops)
			{
				if (item2.shop_id == shop_id)
				{
					PlayerPrefsHelper.SetLimitExchangeItem(shop_id, item2.max_cnt);
					break;
				}
			}
			string info2 = string.Format(Localization.Get("Shop_ExchangePoint_Dialog_AlreadyLimit"));
			exchangeItemName = string.Empty;
			shop_id = 0;
			MainUI_UserInfoController.Refresh();
			DialogManager.OpenDialog_OK(info2, null);
			Refresh();
		}
		else
		{
			// Other errors only clear the pending exchange; no dialog or refresh follows here.
			exchangeItemName = string.Empty;
			shop_id = 0;
		}
	}

	private void UpdateUserInfo(Hashtable data, int shopID)
	{
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(data);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeStonesFromHashtable(data);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeTicketsFromHashtable(data);
	}

	private bool AbleToCallAPI_ConditionOrb(int nessesaryOrbCount)
	{
		// True when the held FreePurchaseItem count is at least the given count; for example 5
		// held and 5 needed gives true.
		int itemCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetItemCount(MasterData_Item.Items.FreePurchaseItem);
		if (itemCount >= nessesaryOrbCount)
		{
			return true;
		}
		return false;
	}

	private bool AbleToCallAPI_ConditionCardBoxSize(int cardBoxSizeLimit)
	{
		// True only while the card inventory size is below the limit; equal values give false.
		int cardInventorySize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
		if (cardInventorySize < cardBoxSizeLimit)
		{
			return true;
		}
		return false;
	}

	private void OpenDialog_PurchaseOrb()
	{
		DialogManager.OpenDialog_Shop();
	}
}
