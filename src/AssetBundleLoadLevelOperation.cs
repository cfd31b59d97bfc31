using UnityEngine.SceneManagement;

/// <summary>
/// Loading of a stage scene over the current one: waits for its bundle and the bundle's
/// dependencies, then loads the scene additively; yield it to wait.
/// </summary>
public class AssetBundleLoadLevelOperation : AssetBundleLoadAsynOperation
{
    private readonly string bundleName;
    private readonly string sceneName;

    public AssetBundleLoadLevelOperation(string bundleName, string sceneName)
    {
        this.bundleName = bundleName;
        this.sceneName = sceneName;
        if (bundleName == null)
        {
            m_Request = null;
        }
    }

    protected override string AssetName
    {
        get
        {
            return sceneName;
        }
    }

    public override bool Update()
    {
        if (m_Request != null || m_InvalidRequest)
        {
            return false;
        }
        if (AssetBundleManager.IsAssetBundleLoaded(bundleName, out m_DownloadingError, true))
        {
            m_Request = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            return false;
        }
        return string.IsNullOrEmpty(m_DownloadingError);
    }
}
