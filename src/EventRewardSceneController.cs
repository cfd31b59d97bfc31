/*
 * Loads this event's reward container under _parents and then its challenge-details popup under
 * _canvas, and keeps both matched to the event currently being checked. On activation with the
 * same event ID, the container is rebuilt with Create. With a different ID, the container and the
 * popup are destroyed and both are loaded again. The popup is handed to the container's
 * EventType01_RewardManager component as its DetailsController. A missing container prefab sends
 * the player home.
 */
using System.Collections;
using UnityEngine;
using Models;

public class EventRewardSceneController : AUIMenuEventListener {

	public GameObject _parents;
	public Transform _canvas;
	EventRewardBase m_EventRewardManager ;
	EventUI_ChallengeDetailsController m_Popup ;
	string m_PrevEventID ;
	private readonly string m_prefab_name = "Reward/Event{0}_RewardSceneContainer";
	private readonly string m_popup_prefab_name = "Reward/Event{0}_ChallengeInfoPopup";

	public override Coroutine Initialize() {
		OnMenuActivate();
		return StartCoroutine(LoadScenePrefab());
	}

	public override void OnMenuActivate(UIMenu menu) {

		// The ID compared here is the one stored when the last load began.
		if( m_PrevEventID == MonoSingleton<EventManager>.GetInstance.CheckEventID ){
			if( m_EventRewardManager != null ){
				Refresh();
			}
		}
		else{
			if( m_EventRewardManager != null ){
				DestroyImmediate( m_EventRewardManager.gameObject );
			}
			// The popup belongs to the previous event's bundle, so it is removed along with the
			// container.
			if( m_Popup != null ){
				DestroyImmediate( m_Popup.gameObject );
			}
			m_Popup = null ;
			m_EventRewardManager = null ;
			StartCoroutine(LoadScenePrefab());
		}
	}

	public override void OnMenuDeactivate() {
	}

	public void Refresh(){
		m_EventRewardManager.Create() ;
	}

	IEnumerator LoadScenePrefab(){
		// The ID is stored before loading, and both prefab paths use it, so the container and the
		// popup always come from the same event.
		m_PrevEventID = MonoSingleton<EventManager>.GetInstance.CheckEventID;
		bool load = false;
		MonoSingleton<EventManager>.GetInstance.LoadEventAssetBundle(
			string.Format( m_prefab_name , m_PrevEventID ),
			(prefab) => {
				if (prefab != null) {
					var go = Instantiate(prefab.gameObject, _parents.transform, false);
          			m_EventRewardManager = go.GetComponent<EventRewardBase>();
          			m_EventRewardManager.Initialize();
          			m_EventRewardManager.Create();

					// The popup loads only after the container exists, and the wait ends only when
					// it arrives. Without a popup prefab the event has no details popup.
					MonoSingleton<EventManager>.GetInstance.LoadEventAssetBundle(
						string.Format( m_popup_prefab_name , m_PrevEventID ),
						(popup) => {
							if (popup != null) {
								var po = Instantiate(popup.gameObject, _canvas, false);
								m_Popup = po.GetComponent<EventUI_ChallengeDetailsController>();
							}
							// The popup is linked only when both objects exist, so an event
							// without a popup keeps its manager's DetailsController unchanged.
							if( m_EventRewardManager != null && m_Popup != null ){
                				m_EventRewardManager.GetComponent<EventType01_RewardManager>().DetailsController = m_Popup;
							}
							load = true;
						}
					);
					
				} else {
					// load is set before the home change starts, so the waiting loop ends even
					// though nothing was loaded.
					load = true;
					StartCoroutine(
						MonoSingleton<EventManager>.GetInstance.ChangeSceneHome()
					);
				}
			}
		);
        // Polls once per frame. On success, load is set only inside the nested popup callback.
        while (!load) {
            yield return null;
        }
	}
}
