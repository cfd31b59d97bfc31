/*
 * Pauses Photon's incoming message queue while a world or battle map loads, then resumes it.
 * Pausing happens in Awake, on WorldManager's world-loading event and on each single-mode load of
 * BattleScene. That last case starts a coroutine that turns the queue back on once the map loader
 * reports it is loaded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class RPCMessagingQueueController : MonoBehaviour
{
    void Awake()
    {
        PhotonNetwork.isMessageQueueRunning = false;

        MonoSingleton<WorldManager>.GetInstance.OnStartWorldLoading += OnStartWorldLoading;
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // Additive loads are ignored, so only a full scene switch into BattleScene starts the
        // wait.
        if(loadMode == LoadSceneMode.Single)
        {
            bool isCurrentSceneBattleScene = SceneHelper.IsCurrentSceneName("BattleScene");
            if( isCurrentSceneBattleScene)
            {
                PhotonNetwork.isMessageQueueRunning = false;
                StartCoroutine(WaitLoading_IE());
            }
        }
    }

    public void SetQueueRunning(bool isRunning)
    {
        PhotonNetwork.isMessageQueueRunning = isRunning;
    }

    void OnStartWorldLoading()
    {
        PhotonNetwork.isMessageQueueRunning = false;
    }

    IEnumerator WaitLoading_IE()
    {
		// With no BattleMapLoader the queue resumes at once. The loop also ends if the loader
		// disappears before reporting that it is loaded.
		if(ASingleton<BattleMapLoader>.HasInstance()) {
			while (ASingleton<BattleMapLoader>.HasInstance() && !SimpleSingleton<BattleMapLoader>.GetInstance.IsLoaded) {
				yield return null;
			}
		}
        PhotonNetwork.isMessageQueueRunning = true;
    }
}
