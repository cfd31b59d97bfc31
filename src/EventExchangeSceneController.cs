/*
 * Loads this event's exchange container prefab from the event asset bundle under _parents and
 * keeps it matched to the event currently being checked. On activation, if the event ID is the
 * same as at the last load, the existing container is rebuilt with Create. If the ID differs, the
 * old container is destroyed and a new one is loaded. The load coroutine waits for the bundle
 * callback, and a missing prefab sends the player home.
 */
using System.Collections;
using UnityEngine;
using Models;

public class EventExchangeSceneController : AUIMenuEventListener {

	public GameObject _parents;
	EventExchangeBase m_EventExchangeManager ;
	string m_PrevEventID ;
	private readonly string m_prefab_name = "Exchange/Event{0}_ExchangeSceneContainer";

	public override Coroutine Initialize() {
		OnMenuActivate();
		return StartCoroutine(LoadScenePrefab());
	}

	public override void OnMenuActivate(UIMenu menu) {
		OnMenuActivate();

		// m_PrevEventID is set when a load starts, so a second activation during that load takes
		// this branch and skips Refresh until the container exists.
		if( m_PrevEventID == MonoSingleton<EventManager>.GetInstance.CheckEventID ){
			if( m_EventExchangeManager != null ){
				Refresh();
			}
		}
		else{
			if( m_EventExchangeManager != null ){
				// DestroyImmediate removes the old event's container at once, so it is gone before
				// the new one is placed under the same parent.
				DestroyImmediate( m_EventExchangeManager.gameObject );
			}
			m_EventExchangeManager = null;
			StartCoroutine(LoadScenePrefab());
		}
	}

	public override void OnMenuDeactivate() {
	}

	public void Refresh(){
		m_EventExchangeManager.Create() ;
	}

	IEnumerator LoadScenePrefab(){
		// The ID is recorded before the asynchronous load, and OnMenuActivate compares against it.
		m_PrevEventID = MonoSingleton<EventManager>.GetInstance.CheckEventID;
		bool load = false;
		MonoSingleton<EventManager>.GetInstance.LoadEventAssetBundle(
			string.Format( m_prefab_name , m_PrevEventID ),
			(prefab) => {
				if (prefab != null) {
					var go = Instantiate(prefab.gameObject, _parents.transform, false);
          			m_EventExchangeManager = go.GetComponent<EventExchangeBase>();
          			m_EventExchangeManager.Initialize();
          			m_EventExchangeManager.Create();
					load = true;
				} else {
					load = true;
					StartCoroutine(
						MonoSingleton<EventManager>.GetInstance.ChangeSceneHome()
					);
				}
			}
		);
        // Waits one frame at a time until the callback sets load, on either success or failure.
        while (!load) {
            yield return null;
        }
	}
}
