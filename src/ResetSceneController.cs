/*
 * Resets the game by loading a dedicated scene whose controller closes dialogs, disconnects from
 * the network, destroys scene objects and clears caches. It then loads the scene at build index 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ResetSceneController : MonoBehaviour
{
    public List<GameObject> NotResetList;
    public static void ResetGame()
    {
        WorldManager.ForceLoadLevel("ResetScene", true);
    }

    private void ClearMemory()
    {
        AssetLoader.ClearCache();
        AssetBundleDownloader.Reset();
        AssetBundleManager.Reset();
        ResourceLoader.ClearAssets();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void Start()
    {
        DialogManager.CloseAllDialogs();
        ClearMemory();

        StartCoroutine(executeResetGameObject());
    }

    private IEnumerator executeResetGameObject()
    {
        // disconnect before object reset request.
        yield return NetworkManager.FullDisconnect();

        // Perform object clean up
        GameObject[] objects = GameObject.FindObjectsOfType<GameObject>();
        // Objects holding a PhotonHandler or UIAPStore, objects with any hide flag, and those
        // listed in NotResetList are kept; every other object found is destroyed.
        for (var I = 0; I < objects.Length; I++)
        {
            if (objects[I].GetComponent<PhotonHandler>() != null) { continue; }
            if (objects[I].GetComponent<UIAPStore>() != null) { continue; }
            if (objects[I].hideFlags != HideFlags.None) { continue; }
            if (NotResetList.Contains(objects[I])) { continue; }

            GameObject.Destroy(objects[I]);
        }

        // Destroy takes effect at the end of the frame, so memory is cleared again after waiting
        // one frame.
        ClearMemory();

        // Wait 1 frame
        yield return null;

        ClearMemory();

        // Load title scene
        SceneManager.LoadScene(0);
    }
}
