using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the loaded asset bundles by name, and the manifests that list the bundles to download.
/// Static bundles stay loaded for the whole run; the others are unloaded between scenes.
/// </summary>
public static class AssetBundleManager
{
    private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
    private static readonly List<string> staticBundles = new List<string>();

    public static AssetBundleManifest Manifest { get; private set; }

    public static AssetBundleManifest ManifestUncrypted { get; private set; }

    public static bool IsReady
    {
        get
        {
            return Manifest != null && ManifestUncrypted != null;
        }
    }

    /// <summary>
    /// The platform's folder on the bundle server, also the name of its bundle URL file.
    /// </summary>
    public static string GetCurrentPlatformFolderName()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
    }

    public static void ClearManifests()
    {
        Manifest = null;
        ManifestUncrypted = null;
    }

    public static void AddAssetBundle(AssetBundle bundle)
    {
        loadedBundles[bundle.name] = bundle;
    }

    /// <summary>
    /// Whether the bundle is loaded, with its dependencies too when asked. A download error of
    /// the bundle is given in error.
    /// </summary>
    public static bool IsAssetBundleLoaded(string assetBundleName, out string error, bool withDependencies)
    {
        error = null;
        if (SimpleSingleton<AssetBundleDownloader>.HasInstance()
            && SimpleSingleton<AssetBundleDownloader>.GetInstance.HasErrorForBundle(assetBundleName, out error))
        {
            return false;
        }
        AssetBundle bundle;
        if (!loadedBundles.TryGetValue(assetBundleName, out bundle) || bundle == null)
        {
            return false;
        }
        string[] dependencies;
        if (withDependencies && AssetBundleDownloader.Dependencies.TryGetValue(assetBundleName, out dependencies))
        {
            for (int i = 0; i < dependencies.Length; i++)
            {
                if (!IsAssetBundleLoaded(dependencies[i], out error, true))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Unloads every bundle, static ones included, and forgets the manifests.
    /// </summary>
    public static void Reset()
    {
        foreach (AssetBundle bundle in loadedBundles.Values)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
        loadedBundles.Clear();
        staticBundles.Clear();
        ClearManifests();
    }

    /// <summary>
    /// The loaded bundle holding the asset, or null.
    /// </summary>
    public static AssetBundle GetBundleForAsset(string assetPath)
    {
        foreach (AssetBundle bundle in loadedBundles.Values)
        {
            if (bundle != null && bundle.Contains(assetPath))
            {
                return bundle;
            }
        }
        return null;
    }

    public static void UnloadNonStaticBundles()
    {
        List<string> names = new List<string>(loadedBundles.Keys);
        for (int i = 0; i < names.Count; i++)
        {
            if (!staticBundles.Contains(names[i]))
            {
                if (loadedBundles[names[i]] != null)
                {
                    loadedBundles[names[i]].Unload(false);
                }
                loadedBundles.Remove(names[i]);
            }
        }
    }
}
