/*
 * Loads the top-screen prefab for the event currently being checked into eventHolder, or refreshes
 * it if that event is already loaded. After a successful load with an EventUIController, it loads
 * the event home background bundle and then preloads every menu the controller lists. While the
 * menus load, it holds a world loading lock and shows the loading icon. When loading ends, it
 * hides the home background, shows the rule dialog the first time an event is entered, and marks
 * the event as ready. A missing prefab sends the player home.
 */
using System.Collections;
using UnityEngine;
using Models;

public class EventTopSceneController : AUIMenuEventListener {

	public MasterData_Area area;
	public Transform eventHolder;

	private GameObject LoadedModel;
	private EventUIController eventUIController;

	private string loadedEventID = string.Empty;

	private readonly string m_prefab_name = "Top/Event{0}_Top";

	public override Coroutine Initialize() {
		return StartCoroutine(GetAssets());
	}

	public override void OnMenuActivate(UIMenu menu) {
		StartCoroutine(GetAssets());
		base.OnMenuActivate(menu);
	}

	public override void OnMenuDeactivate() {
		base.OnMenuDeactivate();
	}

	// Leaving the event (its menus closed, as on the way home) brings back the top screen's BGM,
	// as leaving an event's area list does.
	public override void OnRemoveFromHistory() {
		base.OnRemoveFromHistory();
		SoundManager.FadeOutFadeInBGM("2", SoundManager.DefaultFadeDuration);
	}

	public void Refresh(){
		if(eventUIController != null) {
			eventUIController.SettingData();
		}
	}

	public IEnumerator GetAssets()
	{
		var eventID = MonoSingleton<EventManager>.GetInstance.CheckEventID;

		// Same event and a live model mean only the displayed data needs updating, with no reload.
		if( loadedEventID == eventID && LoadedModel != null ){
			Refresh();
			yield break ;
		}
		// loadedEventID is updated before the load finishes, so a failed load still counts as
		// loaded for this ID, but the LoadedModel check above forces a retry.
		loadedEventID = eventID;
        bool load = false;
        // Cleared so that a failed load leaves it null, and the check after the wait then stops
        // before preloading.
        eventUIController = null;
		MonoSingleton<EventManager>.GetInstance.LoadEventAssetBundle(
			string.Format( m_prefab_name , eventID ),
			(prefab) => {
				if (prefab != null) {
					// Only one top model is kept: the previous event's model is destroyed before
					// the new one is created.
					if (LoadedModel != null) Destroy(LoadedModel);
					LoadedModel = Instantiate(prefab.gameObject, eventHolder, false);
					eventUIController = LoadedModel.GetComponent<EventUIController>();
					if(eventUIController != null) {
						eventUIController.Initialize();
					}
					Refresh();

	                load = true;
				} else {
					StartCoroutine(
						MonoSingleton<EventManager>.GetInstance.ChangeSceneHome()
					);
                	load = true;
				}
			}
		);

        while (!load) {
            yield return null;
        }

		if (eventUIController == null) {
			yield break;
		}
		
		MonoSingleton<EventManager>.GetInstance.LoadEventHomeBGAssetBundle();

		
		yield return StartCoroutine(PreLoadEventScene(eventUIController));
		yield break;
	}
	private IEnumerator PreLoadEventScene(EventUIController controller) {

		// The flag stays false for the whole menu preload and returns to true only after the rule
		// dialog step.
		MonoSingleton<EventManager>.GetInstance.IsEventLoadRedy = false;

		MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
		DialogManager.OpenDialog_LoadingIcon();

		foreach(var Menu in controller.Menus) {
			// Menus load one after another, each finishing before the next starts.
			yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(Menu);
		}
		DialogManager.CloseDialog_LoadingIcon();
		SimpleSingleton<MainSceneBGController>.GetInstance.SetHomeBGVisible(false);
		MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);

		// The rule-read record uses NowSelectEventID, which may differ from the CheckEventID used
		// to choose the prefab.
		var thisEventID = MonoSingleton<EventManager>.GetInstance.NowSelectEventID;
		if (!PlayerPrefsHelper.IsEventRuleRead(thisEventID)) {
			controller.OpenRuleDialog();
			// Marked right after opening, so the dialog appears only on the first preload for each
			// event ID.
			PlayerPrefsHelper.SetEventRuleRead(thisEventID);
		}

		MonoSingleton<EventManager>.GetInstance.IsEventLoadRedy = true;
		
		yield break;
	}

}
