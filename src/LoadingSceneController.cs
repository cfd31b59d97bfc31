/*
 * Loading-screen controller that frees cached assets, then loads WorldManager.NextScene
 * asynchronously and activates it only after a screen transition has played.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingSceneController : MonoBehaviour
{
    private AsyncOperation ASyncLoadOp = null;
    
    private void Start()
    {
        TimeManager.GetInstance.SetTimeScale(1.0f);
        StartCoroutine(LoadLevel_IE(WorldManager.NextScene));
    }

    /// <summary>
    /// Project caches are released before Resources.UnloadUnusedAssets so the assets they held can
    /// be found unused and unloaded.
    /// </summary>
    public static void ClearMemory()
    {
        AssetLoader.ClearCache();
        AssetBundleManager.UnloadNonStaticBundles();
        ResourceLoader.ClearAssets();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private IEnumerator LoadLevel_IE(string nextScene)
    {
        ClearMemory();
        InputManager.ForceReset();

        ASyncLoadOp = SceneManager.LoadSceneAsync(nextScene);
        // With activation held back, Unity stops the load at progress 0.9, which the loop below
        // checks for.
        ASyncLoadOp.allowSceneActivation = false;

        // Set Scene name after switch to scene
        SmartBeatManager.GetInstance.SetLastSceneName(nextScene);

        while (SoundManager.VoicePlayingCheck())
        {
            yield return null;
        }

        bool launchedFade = false;
        while (!ASyncLoadOp.isDone)
        {
            // The fade starts once, when loading reaches 0.9 and the world is ready; activation is
            // allowed only after the transition ends.
            if (!launchedFade && ASyncLoadOp.progress >= 0.9f && WorldManager.GetInstance.IsReady)
            {
                launchedFade = true;
                WorldManager.GetInstance.ForceNotReady();
                yield return ScreenManager.GetInstance.LaunchTransition(true);
                 OnFadeFinished();
            }
            yield return null;
        }
        yield return null;
    }

    private void OnFadeFinished()
    {
        ASyncLoadOp.allowSceneActivation = true;
    }
}
