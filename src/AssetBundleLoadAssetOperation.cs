using UnityEngine;

/// <summary>
/// Loading of one asset: waits for its bundle and the bundle's dependencies, then loads the
/// asset from it; yield it to wait. With no bundle, or a failed one, it is done and the asset is
/// null.
/// </summary>
public class AssetBundleLoadAssetOperation<T> : AssetBundleLoadAsynOperation where T : Object
{
    private readonly string bundleName;
    private readonly string assetPath;

    public AssetBundleLoadAssetOperation(string bundleName, string assetPath)
    {
        this.bundleName = bundleName;
        this.assetPath = assetPath;
        if (bundleName == null)
        {
            m_Request = null;
        }
        else
        {
            Update();
        }
    }

    protected override string AssetName
    {
        get
        {
            return assetPath;
        }
    }

    /// <summary>
    /// Polled each frame by the downloader until the asset load has started or the bundle failed.
    /// </summary>
    public override bool Update()
    {
        if (m_Request != null || m_InvalidRequest)
        {
            return false;
        }
        if (AssetBundleManager.IsAssetBundleLoaded(bundleName, out m_DownloadingError, true))
        {
            m_Request = AssetBundleManager.GetLoadedAssetBundle(bundleName).LoadAssetAsync<T>(assetPath);
            return false;
        }
        return string.IsNullOrEmpty(m_DownloadingError);
    }

    public U GetAsset<U>() where U : Object
    {
        AssetBundleRequest request = m_Request as AssetBundleRequest;
        return request != null ? request.asset as U : null;
    }

    public U CloneAssetFromAsyncOp<U>() where U : Object
    {
        U asset = GetAsset<U>();
        return asset != null ? Object.Instantiate(asset) : null;
    }
}
