/*
 * Displays one exchange offer: its reward icon, name, remaining exchange count, cost, and time
 * left before the offer closes. OnInitialize fills the row from the shop id and sets closeTime to
 * the earliest closing time among the periods open now. Update then checks every frame. It hides
 * the row once that time passes and otherwise rewrites the remaining-time text through
 * TermSetting.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class EventUIExchangePointEntry : UIEntry<Shop_Model>
{
	[SerializeField]
	public EventUIGenericEntry entry;

	[SerializeField]
	private Text itemname;

	[SerializeField]
	private Text needexchangepoint;

	[SerializeField]
	private Text exchangeLimitTime;

	[SerializeField]
	private Text exchangeLimitTerm;

	[SerializeField]
	private Button button;

	[SerializeField]
	private Image limitTimeBG;

	[SerializeField]
	private Image exchangeBG;

	[SerializeField]
	private Image exchangeText;

	[SerializeField]
	public Transform entry_holder;

	/// <summary>
	/// Server timestamp at which the row hides itself; a value of zero hides it on the next Update.
	/// </summary>
	private long closeTime;

	private const int OneYearDays = 365;

	[SerializeField]
	private Color32 noTermColor = default(Color32);

	[SerializeField]
	private Color32 termColor = default(Color32);

	[SerializeField]
	private Color32 buttonColor = default(Color32);

	[SerializeField]
	private Color32 dontSelectButtonColor = default(Color32);

	private void Awake()
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
	}

	public override void OnInitialize(Shop_Model model)
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
		MasterData_ShopObject masterData_ShopObject = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.ShopObjects.Find((MasterData_ShopObject x) => x.shop_id == model.shopID);
		// Without a shop object, the row is left as it was.
		if (masterData_ShopObject == null)
		{
			return;
		}
		// The generic icon entry is created once under entry_holder and reused on later
		// initializations.
		if (entry == null)
		{
			entry = UnityEngine.Object.Instantiate(MonoSingleton<EventManager>.GetInstance._event_generic_entry, entry_holder);
			entry.transform.localScale = Vector3.one;
			entry.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
		SetEntryIcon(masterData_ShopObject);
		itemname.text = RewardInfo.GetRewardName(masterData_ShopObject);
		if (model.MasterShop.max_cnt == 0)
		{
			exchangeLimitTime.text = "-";
		}
		else
		{
			// Shows the remaining and then the maximum exchanges, using the locally stored count;
			// for example a max of 5 with 2 used gives 3 and 5.
			exchangeLimitTime.text = string.Format(Localization.Get("Shop_ExchangePoint_LimitTimesText"), model.MasterShop.max_cnt - PlayerPrefsHelper.GetLimitExchangeItem(model.shopID), model.MasterShop.max_cnt);
		}
		long num = ApiManager.GetCurrentServerTimeStamp();
		List<MasterData_Period> list = MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.Periods(model.shopID);
		// With no periods, or none open now, the method returns early, so the cost text and button
		// state are left as they were; closeTime is cleared first, so Update hides the row.
		closeTime = 0;
		if (list.Count == 0)
		{
			return;
		}
		// A period is open when opened_at is at or before now and now is before closed_at.
		List<MasterData_Period> list2 = list.FindAll((MasterData_Period x) => x.opened_at <= num && num < x.closed_at);
		if (list2.Count == 0)
		{
			return;
		}
		// Keeps the earliest closing time among the open periods; for example, periods closing at
		// 900 and 600 give 600.
		closeTime = list2[0].closed_at;
		foreach (MasterData_Period item in list2)
		{
			if (closeTime > item.closed_at)
			{
				closeTime = item.closed_at;
			}
		}
		TermSetting(num);
		needexchangepoint.text = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("Event_ExchangePoint_Entry_Condition"), model.MasterShop.consume_num);
		// Rows whose cost is more than the held points are shown in red and cannot be tapped.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID) < model.MasterShop.consume_num)
		{
			needexchangepoint.color = Color.red;
			button.interactable = false;
			exchangeBG.color = dontSelectButtonColor;
			exchangeText.color = dontSelectButtonColor;
		}
		else
		{
			needexchangepoint.color = Color.white;
			button.interactable = true;
			exchangeBG.color = buttonColor;
			exchangeText.color = buttonColor;
		}
	}

	public void Update()
	{
		long currentServerTimeStamp = ApiManager.GetCurrentServerTimeStamp();
		// Once closeTime is reached or passed, including a closeTime of zero, the row deactivates
		// itself.
		if (closeTime - currentServerTimeStamp <= 0)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			TermSetting(currentServerTimeStamp);
		}
	}

	private void SetEntryIcon(MasterData_ShopObject shopObject)
	{
		entry.Initialize(shopObject);
	}

	private void TermSetting(long nowTime)
	{
		TimeSpan timeSpan = ApiManager.UnixTimeStampToDateTime(closeTime) - ApiManager.UnixTimeStampToDateTime(nowTime);
		// More than 365 days left shows a dash. Otherwise the largest nonzero unit is shown: 1 day
		// 5 hours shows the days text with 1, and 3 hours 10 minutes shows 3 hours. Under a minute
		// shows the seconds text, which has no number.
		if (timeSpan.Days > 365)
		{
			exchangeLimitTerm.text = "-";
			limitTimeBG.color = noTermColor;
			return;
		}
		limitTimeBG.color = termColor;
		if (timeSpan.Days > 0)
		{
			exchangeLimitTerm.text = string.Format(Localization.Get("Shop_ExchangePoint_LimitTermDays"), timeSpan.Days);
			return;
		}
		if (timeSpan.Hours > 0)
		{
			exchangeLimitTerm.text = string.Format(Localization.Get("Shop_ExchangePoint_LimitTermHours"), timeSpan.Hours);
			return;
		}
		if (timeSpan.Minutes > 0)
		{
			exchangeLimitTerm.text = string.Format(Localization.Get("Shop_ExchangePoint_LimitTermMinutes"), timeSpan.Minutes);
			return;
		}
		exchangeLimitTerm.text = string.Format(Localization.Get("Shop_ExchangePoint_LimitTermSeconds"));
	}
}
