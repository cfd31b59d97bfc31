using UnityEngine;

/// <summary>
/// Loading of one asset from a loaded bundle; yield it to wait. With no bundle holding the asset
/// it is done at once and the asset is null.
/// </summary>
public class AssetBundleLoadAssetOperation<T> : CustomYieldInstruction where T : Object
{
    private AssetBundleRequest request;

    public AssetBundleLoadAssetOperation(AssetBundle bundle, string assetPath)
    {
        if (bundle != null)
        {
            request = bundle.LoadAssetAsync<T>(assetPath);
        }
    }

    public override bool keepWaiting
    {
        get
        {
            return request != null && !request.isDone;
        }
    }

    public U GetAsset<U>() where U : Object
    {
        return request != null ? request.asset as U : null;
    }
}
