using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the game's assets by path from the asset bundles, downloading a bundle when it is not
/// loaded yet, and keeps what was loaded until ClearCache. An asset's bundle is the longest
/// bundle name its folder starts with: "FX/_common/Prefabs/eff" is in "fx/_common".
/// </summary>
public static class AssetLoader
{
    private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    /// <summary>
    /// The editor keeps its bundle simulation settings in its preferences; a player has none to
    /// read.
    /// </summary>
    public static void InitValuesFromPreferences()
    {
    }

    public static string GetBundleName(string path)
    {
        string name = path.ToLowerInvariant();
        for (int slash = name.LastIndexOf('/'); slash > 0; slash = name.LastIndexOf('/'))
        {
            name = name.Substring(0, slash);
            if (AssetBundleManager.HasAssetBundle(name))
            {
                return name;
            }
        }
        return null;
    }

    /// <summary>
    /// The asset from its bundle if that bundle is loaded, else null.
    /// </summary>
    public static T LoadAsset<T>(string path) where T : Object
    {
        string key = typeof(T).Name + ":" + path;
        Object asset;
        if (!cache.TryGetValue(key, out asset) || asset == null)
        {
            AssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(GetBundleName(path));
            asset = (bundle != null) ? bundle.LoadAsset<T>(path) : null;
            if (asset != null)
            {
                cache[key] = asset;
            }
        }
        return asset as T;
    }

    public static AssetBundleLoadAssetOperation<T> LoadAssetAsync<T>(string path) where T : Object
    {
        return new AssetBundleLoadAssetOperation<T>(RequestBundle(path), path);
    }

    public static AssetBundleLoadBundleOperation LoadBundleAsync(string bundleName)
    {
        bundleName = bundleName.ToLowerInvariant();
        if (!SimpleSingleton<AssetBundleDownloader>.GetInstance.DownloadAndLoadAssetBundle(bundleName, true))
        {
            LogError("no asset bundle " + bundleName);
        }
        return new AssetBundleLoadBundleOperation(bundleName);
    }

    /// <summary>
    /// Loads a stage scene over the current one once its bundle is in; the scene is named by the
    /// last part of its path.
    /// </summary>
    public static AssetBundleLoadLevelOperation AddLevelAsync(string path)
    {
        return new AssetBundleLoadLevelOperation(RequestBundle(path), System.IO.Path.GetFileName(path));
    }

    public static Coroutine LoadToRawImage(this RawImage image, string path)
    {
        return SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(LoadToRawImage_IE(image, path));
    }

    public static Coroutine LoadToSprite(Image image, string path)
    {
        return SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(LoadToSprite_IE(image, path));
    }

    private static IEnumerator LoadToRawImage_IE(RawImage image, string path)
    {
        AssetBundleLoadAssetOperation<Texture> operation = LoadAssetAsync<Texture>(path);
        yield return operation;
        if (image != null)
        {
            image.texture = operation.GetAsset<Texture>();
        }
    }

    private static IEnumerator LoadToSprite_IE(Image image, string path)
    {
        AssetBundleLoadAssetOperation<Sprite> operation = LoadAssetAsync<Sprite>(path);
        yield return operation;
        if (image != null)
        {
            image.sprite = operation.GetAsset<Sprite>();
        }
    }

    /// <summary>
    /// Starts loading the bundle holding the asset; null when no bundle holds it.
    /// </summary>
    private static string RequestBundle(string path)
    {
        string bundleName = GetBundleName(path);
        if (bundleName == null)
        {
            LogError("no asset bundle holds " + path);
            return null;
        }
        SimpleSingleton<AssetBundleDownloader>.GetInstance.DownloadAndLoadAssetBundle(bundleName, true);
        return bundleName;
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
