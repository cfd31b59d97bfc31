/*
 * Fills the top screen of the selected event with its dates and point totals, and sends taps to
 * the quest, reward, exchange and rule screens. SettingData reads the scene text first, because
 * the date labels are formatted from it. It disables the quest button while the event's offset
 * period is open.
 */
using DG.Tweening;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class EventUIController : EventTopBase
{
	[SerializeField]
	public UIMenuDefinitions.Menu[] Menus = null;

	[SerializeField]
	public Button QuestButton = null;

	[SerializeField]
	public Text HavingEventPoint = null;

	[SerializeField]
	public Text TotalEventPoint = null;

	[SerializeField]
	public Text ClosedDateText = null;

	[SerializeField]
	public Text OffsetDateText = null;

	public override void Initialize()
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
	}

	public void SettingData()
	{
		ReadSceneText();
		// A button disabled here is not enabled again by this method.
		if (MonoSingleton<EventManager>.GetInstance.CheckEventOffsetOpen(MonoSingleton<EventManager>.GetInstance.NowSelectEventID))
		{
			this.QuestButton.interactable = false;
		}
		MasterData_Event masterData_Event = MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Events.Find((MasterData_Event x) => x.event_id == MonoSingleton<EventManager>.GetInstance.NowSelectEventID);
		if (masterData_Event != null)
		{
			MonoSingleton<EventManager>.GetInstance.ReadSceneTextAsset(this._scene_text);
			// Dates use a four-digit year, two-digit month and day, and the hour without a leading
			// zero.
			this.ClosedDateText.text = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("EventTopClosedDate_Text"), masterData_Event.ClosedDate.ToString("yyyy/MM/dd H:mm"));
			this.OffsetDateText.text = string.Format(MonoSingleton<EventManager>.GetInstance.GetSceneText("EventTopOffsetDate_Text"), masterData_Event.DeleteDate.ToString("yyyy/MM/dd H:mm"));
		}
		// The total points earned and the current balance for the event are shown side by side.
		this.TotalEventPoint.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID).ToString();
		this.HavingEventPoint.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID).ToString();
	}

	public void OnTap_EventQuest()
	{
		// The quest screen opens only when the offset period is not open and the event is open;
		// otherwise the close dialog is shown.
		if (MonoSingleton<EventManager>.GetInstance.CheckEventOffsetOpen() || !MonoSingleton<EventManager>.GetInstance.CheckSelectEventOpen())
		{
			MonoSingleton<EventManager>.GetInstance.OpenEventCloseDialog();
		}
		else
		{
			SimpleSingleton<MainSceneAccessoryController>.GetInstance.eventSceneCheck = true;
			MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.QuestSelection);
		}
	}

	public void OnTap_EventRewardButton()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.EventType01_Reward);
	}

	public void OnTap_EventExchangeButton()
	{
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.EventType01_Exchange);
	}

	public void OnTap_EventRuleButton()
	{
		OpenRuleDialog();
	}

	public void OpenRuleDialog()
	{
		// The event id is placed into the rule URL format, so each event gets its own page.
		DialogManager.OpenDialog_WebView(string.Format(GameConfig.EventRule_URL, MonoSingleton<EventManager>.GetInstance.NowSelectEventID), Localization.Get("WebView_Title_EventRule"), false);
	}
}
