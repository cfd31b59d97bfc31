using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the batch download of the asset bundles, shows its progress, then goes on to MainScene.
/// </summary>
public class AssetBundleSceneController : ASceneController
{
    public AssetBundleBatchDownloader BatchDownloader;
    public Text ProgressText;
    public UIGauge ProgressGauge;

    private bool manifestsSet;
    private bool failed;

    private void Start()
    {
        BatchDownloader.OnWWWError += OnDownloadError;
        BatchDownloader.OnParseError += OnDownloadError;
        BatchDownloader.LaunchDownloadProcess();
    }

    private void Update()
    {
        // A failed bundle clears the manifests and opens the dialog that resets the game: the
        // batch stops there.
        manifestsSet |= AssetBundleManager.IsReady;
        if (manifestsSet && !AssetBundleManager.IsReady)
        {
            BatchDownloader.StopAllCoroutines();
            enabled = false;
            return;
        }

        ProgressText.text = string.Format("{0} / {1}", BatchDownloader.CurrentBundle, BatchDownloader.TotalBundle);
        ProgressGauge.SetValue(BatchDownloader.TotalProgress);
        if (BatchDownloader.IsDone && AssetBundleManager.IsReady && WorldManager.GetInstance.IsReady)
        {
            enabled = false;
            WorldManager.LoadLevel("MainScene", true);
        }
    }

    private void OnDownloadError(string error)
    {
        // A failed manifest download reports twice (the request, then the missing manifest).
        Debug.LogError(error);
        if (!failed)
        {
            failed = true;
            enabled = false;
            DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR"), ResetSceneController.ResetGame);
        }
    }
}
