/*
 * List row for a user present. It embeds one generic entry that shows the present's object, fills
 * in the title, amount and message, and shows how long remains before the present expires.
 */
using Models;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPresentEntry : UIEntry<UserPresentModel>
{
	public UIGenericEntry EntryPrefab;

	public Transform EntryHolder;

	public Text title;

	public Text num;

	public Text message;

	public Text time;

	private UIGenericEntry entry;

	private void generateGenericEntry()
	{
		if (entry == null)
		{
			GameObject entryObject = UnityEngine.Object.Instantiate(EntryPrefab.gameObject);
			entryObject.transform.SetParent(EntryHolder, worldPositionStays: false);
			entryObject.GetComponent<RectTransform>().Stretch();
			entry = entryObject.GetComponent<UIGenericEntry>();
		}
	}

	public override void OnInitialize(UserPresentModel model)
	{
		generateGenericEntry();
		title.text = model.title;
		num.text = model.num.ToString();
		message.text = model.message;
		SetEntryIcon();
		// Expiry is create_at plus the PresentTTL config in days, with 60 days as the default.
		int presentTtlDays = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.PresentTTL, 60);
		DateTime d = ApiManager.UnixTimeStampToDateTime(model.create_at);
		DateTime d2 = d.AddDays(presentTtlDays);
		DateTime currentServerTime = ApiManager.GetCurrentServerTime();
		TimeSpan timeSpan = d2 - currentServerTime;
		// Two or more whole days left show the days text, and less than that shows hours. With 1.5
		// days left, Days is 1, so the hours text gets 36.
		if (timeSpan.Days >= 2)
		{
			time.text = string.Format(Localization.Get("PresentEntry_RemainingDays"), timeSpan.Days);
		}
		else if (timeSpan.TotalSeconds > 0)
		{
			time.text = string.Format(Localization.Get("PresentEntry_RemainingHours"), (int)timeSpan.TotalHours);
		}
		else
		{
			time.text = Localization.Get("PresentEntry_Expired");
		}
	}

	private void SetEntryIcon()
	{
		entry.Initialize(Model);
	}

	public override void OnTap_Entry()
	{
		// For ticket presents, the user must confirm a dialog before the base tap handling runs.
		if (Model.ObjectType == ApiConstants.ObjectTypes.Ticket)
		{
			DialogManager.OpenDialog_OK(Localization.Get("Shop_ExchangePoint_Dialog_Get_Ticket") + Localization.Get("Shop_ExchangePoint_Dialog_Warning"), delegate
			{
				base.OnTap_Entry();
			});
		}
		else
		{
			base.OnTap_Entry();
		}
	}
}
