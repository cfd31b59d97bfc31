using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Utility class for scene and menu manipulations.
/// </summary>
public class SceneHelper
{

    /// <summary>
    /// Loads the additive scenes on top of the loaded scene if required.
    /// </summary>
    public static void LoadEssentialDependencies()
    {
        LoadBaseSceneIfNeeded();
    }

    public static void LoadBaseSceneIfNeeded()
    {
        if ( !BaseContainer.HasInstance() )
        {
            AddSceneIfNotLoaded("BaseScene");
        }
    }

    /// <summary>
    /// Checks if the current scene has the specified name,
    /// </summary>
    public static bool IsCurrentSceneName(string sceneName)
    {
        return GetCurrentSceneName() == sceneName;
    }

    public static string GetCurrentSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Checks if a scene of the specified name is loaded.
    /// </summary>
    public static bool IsSceneLoaded(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        return scene.IsValid() && scene.isLoaded;
    }

    /// <summary>
    /// GetSceneByName returns a valid scene as soon as a load has started, so this also covers
    /// scenes still loading.
    /// </summary>
    public static bool IsSceneLoadedOrLoading(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        if (scene.IsValid())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads the scene by its name if it isn't loaded already.
    /// </summary>
    public static void AddSceneIfNotLoaded(string sceneName)
    {
        if (!IsSceneLoadedOrLoading(sceneName))
        {
            // This loads synchronously and additively, so the scene appears only on the next frame
            // and not immediately.
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Loads the scene by its name asynchronously if it isn't loaded already.
    /// </summary>
    /// <returns>An AsyncOperation if the scene is going to be loaded, or null is it's already loaded.</returns>
    public static AsyncOperation AddSceneAsyncIfNotLoaded(string sceneName)
    {
        AsyncOperation operation = null;

        if (!IsSceneLoadedOrLoading(sceneName))
        {
            operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        return operation;
    }

    /// <summary>
    /// Unloads the scene of the last specified menu.
    /// </summary>
    public static void UnloadScene(UIMenuDefinitions.Menu menu)
    {
        string lastScene = string.Empty;

        // UnloadSceneAsync is called only for a mapped scene that is loaded or loading. Otherwise
        // it would fail.
        if (UIMenuDefinitions.SceneForMenus.TryGetValue(menu, out lastScene) && IsSceneLoadedOrLoading(lastScene))
        {
            SceneManager.UnloadSceneAsync(lastScene);
            UIMenuManager.GetInstance.RemoveLoadedScene(menu);
        }
    }
}
