using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's assets by path from the loaded asset bundles, keeping what was loaded until
/// ClearCache.
/// </summary>
public static class AssetLoader
{
    private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    public static T LoadAsset<T>(string path) where T : Object
    {
        Object asset;
        if (!cache.TryGetValue(path, out asset) || asset == null)
        {
            AssetBundle bundle = AssetBundleManager.GetBundleForAsset(path);
            asset = (bundle != null) ? bundle.LoadAsset<T>(path) : null;
            if (asset != null)
            {
                cache[path] = asset;
            }
        }
        return asset as T;
    }

    public static AssetBundleLoadAssetOperation<T> LoadAssetAsync<T>(string path) where T : Object
    {
        return new AssetBundleLoadAssetOperation<T>(AssetBundleManager.GetBundleForAsset(path), path);
    }

    /// <summary>
    /// Loads a stage scene over the current one; the scene is named by the last part of its path.
    /// </summary>
    public static AsyncOperation AddLevelAsync(string path)
    {
        return SceneManager.LoadSceneAsync(System.IO.Path.GetFileName(path), LoadSceneMode.Additive);
    }

    public static void LogError(string message)
    {
        Debug.LogError("AssetLoader : " + message);
    }

    public static void ClearCache()
    {
        cache.Clear();
    }
}
