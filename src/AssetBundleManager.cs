using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the loaded asset bundles by name, and the manifests that list the bundles to download.
/// Static bundles stay loaded for the whole run; the others are unloaded between scenes.
/// </summary>
public static class AssetBundleManager
{
    private static readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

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

    /// <summary>
    /// The manifest gives the bundle names and hashes, the uncrypted one the dependencies.
    /// </summary>
    public static void SetAssetManifest(AssetBundleManifest manifest, AssetBundleManifest manifestUncrypted)
    {
        Manifest = manifest;
        ManifestUncrypted = manifestUncrypted;
    }

    public static void ClearManifests()
    {
        Manifest = null;
        ManifestUncrypted = null;
    }

    /// <summary>
    /// Whether the manifest lists the bundle (or it is loaded already).
    /// </summary>
    public static bool HasAssetBundle(string assetBundleName)
    {
        if (loadedBundles.ContainsKey(assetBundleName))
        {
            return true;
        }
        return Manifest != null && Manifest.GetAssetBundleHash(AssetBundleDownloader.GetURLBundleName(assetBundleName)).isValid;
    }

    /// <summary>
    /// Downloads the bundle and its dependencies into the cache, without loading them.
    /// </summary>
    public static bool DownloadAssetBundle(string assetBundleName)
    {
        return SimpleSingleton<AssetBundleDownloader>.GetInstance.DownloadAndLoadAssetBundle(assetBundleName, false);
    }

    public static void AddAssetBundle(AssetBundle bundle)
    {
        loadedBundles[bundle.name] = bundle;
    }

    public static AssetBundle GetLoadedAssetBundle(string assetBundleName)
    {
        AssetBundle bundle;
        return assetBundleName != null && loadedBundles.TryGetValue(assetBundleName, out bundle) ? bundle : null;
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
        if (GetLoadedAssetBundle(assetBundleName) == null)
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
        ClearManifests();
    }

    public static void UnloadNonStaticBundles()
    {
        List<string> names = new List<string>(loadedBundles.Keys);
        for (int i = 0; i < names.Count; i++)
        {
            if (!AssetBundleBatchDownloader.IsStaticBundle(names[i]))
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
