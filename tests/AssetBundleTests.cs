/*
 * Runs the whole game from boot through the title tap against the game's server and checks bundle
 * download, loading with dependencies, caching, maintenance and the reset path. TapTitle logs in a
 * new player or boots from an existing data directory, waits, tells the server which bundles to
 * answer with 404, taps, and polls until AssetBundleScene is active. Each test then calls Wait on
 * the game before reading the active scene, the bundle manager's loaded bundles, the cache and
 * Host.Errors.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AssetBundleTests
{
    // A player at the title (new, or the one of dataDir) taps it, with the missing bundles answering 404.
    static GameBoot TapTitle(string dataDir, params string[] missingBundles)
    {
        GameBoot game = dataDir == null ? LoginTests.LogInNewPlayer() : GameBoot.Boot(dataDir);
        game.Wait();
        game.Server.MissingBundles.UnionWith(missingBundles);
        Host.Tap();
        // Returns while the downloader scene is still active, so a caller can grab the downloader
        // before its next Wait.
        BattleTests.Until(() => Scene() == "AssetBundleScene", 1800);
        return game;
    }

    static string Scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void TitleTapDownloadsTheBundlePacksAndGoesOnToMainScene()
    {
        GameBoot game = TapTitle(null);
        // Found before the Wait, while AssetBundleScene still holds it; the reference is kept to
        // read its counters after the move to MainScene.
        AssetBundleBatchDownloader batch = Object.FindObjectOfType<AssetBundleBatchDownloader>();
        Assert.Equal("AssetBundleScene", Scene());
        game.Wait();

        Assert.Equal("MainScene", Scene());
        Assert.True(batch.TotalBundle > 50);
        // More than 50 bundles counted and every one processed, since CurrentBundle caught up with
        // TotalBundle.
        Assert.Equal(batch.TotalBundle, batch.CurrentBundle);
        Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("sounds/se/jingle"));
        // The packs do not load every bundle: jingle is loaded while fx/_common is not.
        Assert.Null(AssetBundleManager.GetLoadedAssetBundle("fx/_common"));
        // The cache is keyed by full URL plus the manifest hash, so the URL name is turned into
        // the full URL before the lookup.
        string name = AssetBundleDownloader.GetURLBundleName("models_characters/1001002/1001002_home");
        Assert.True(Caching.IsVersionCached(AssetBundleDownloader.GetBundleFullURLFromURLName(name), AssetBundleManager.Manifest.GetAssetBundleHash(name)));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AssetsAndStagesLoadWithTheirDependenciesAndAMissingBundleEndsInAReset()
    {
        GameBoot game = TapTitle(null, "textures/eventbg");
        game.Wait();
        // Gives the host a scene for 101000101, so AddLevelAsync has something to load.
        Host.Scenes["101000101"] = () => SceneTable.Root("Stage");

        var model = AssetLoader.LoadAssetAsync<GameObject>("Models_Characters/1001002/1001002_battle/1001002_VictoryModel");
        var stage = AssetLoader.AddLevelAsync("BattleScenes/Stages/101000101/101000101");
        RawImage image = new GameObject("image").AddComponent<RawImage>();
        AssetLoader.LoadToRawImage(image, "Textures/AreaBG/ag1");
        game.Wait();
        Assert.NotNull(model.CloneAssetFromAsyncOp<GameObject>());
        // Loading the model also loaded this bundle, which was never asked for directly; likewise
        // the stage bundle below.
        Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("fx/_unit/common"));
        Assert.True(stage.IsDone() && SceneManager.GetSceneByName("101000101").isLoaded);
        Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("battlescenes/models/stage_0001"));
        Assert.NotNull(image.texture);

        // textures/eventbg was marked missing in TapTitle, so this load meets a 404: it still
        // finishes, with no asset, and the OK dialog shows the download error.
        var missing = AssetLoader.LoadAssetAsync<Texture>("Textures/EventBG/eg01");
        game.Wait();
        Assert.True(missing.IsDone());
        Assert.Null(missing.GetAsset<Texture>());
        Assert.Equal(Localization.Get("ERROR_MSG_ASSET_BUNDLE_DL_ERROR"), DialogManager.GetInstance.OKController.Content.text);
        // Tapping OK sends the game back to TopScene.
        DialogManager.GetInstance.OKController.OnTap_OK();
        game.Wait();
        Assert.Equal("TopScene", Scene());
    }

    [Fact]
    public void ResetClosesTheDialogsClearsTheBundlesAndReloadsScene0()
    {
        GameBoot game = TapTitle(null);
        game.Wait();
        BaseContainer oldBase = Object.FindObjectOfType<BaseContainer>();

        ResetSceneController.ResetGame();
        game.Wait();
        Assert.Equal("TopScene", Scene());
        // Compared with == instead of Assert.Null, because a destroyed UnityEngine.Object only
        // equals null through its overloaded ==.
        Assert.True(oldBase == null);
        Assert.Single(Object.FindObjectsOfType<BaseContainer>());
        Assert.Empty(Object.FindObjectsOfType<ResetSceneController>());
        // The reset empties the bundle manager but keeps the login.
        Assert.False(AssetBundleManager.IsReady);
        Assert.Null(AssetBundleManager.GetLoadedAssetBundle("sounds/se/jingle"));
        Assert.True(MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn);
    }

    [Fact]
    public void MaintenanceFlagEndsInMaintenanceScene()
    {
        GameBoot game = GameBoot.Boot(null);
        // Set before the first Wait, so the flag is in place while the boot goes on.
        game.Server.Maintenance = true;
        game.Wait();
        Assert.Equal("MaintenanceScene", Scene());
    }

    [Fact]
    public void SecondStartFindsTheBundlesCachedAndDoesNotFetchThemAgain()
    {
        GameBoot first = TapTitle(null);
        first.Wait();
        first.Stop();
        Assert.True(first.Server.BundlesServed > 50);

        // Boots from the first game's data directory: the server must serve no bundles, yet jingle
        // still loads, from the cache.
        GameBoot second = TapTitle(first.DataDir);
        second.Wait();
        Assert.Equal("MainScene", Scene());
        Assert.Equal(0, second.Server.BundlesServed);
        Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("sounds/se/jingle"));
    }
}
