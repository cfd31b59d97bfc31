/*
 * Drives the start of the game: a new player's agreement and login, the saved account on a second
 * start, the title tap into the asset bundle scene, and the failures of the version check, bundle
 * URL, device check and login, each ending in a dialog or a reset. Failures are set on game.Server
 * before the Wait that runs the start. game.Run sends text commands that call a method or type
 * into a field.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    // The reset rebuilds BaseScene, so the dialogs are looked up anew after each wait.
    static DialogOKController OK { get { return DialogManager.GetInstance.OKController; } }

    /// <summary>Boots a new player, answers the agreement and waits for the title.</summary>
    public static GameBoot LogInNewPlayer(string dataDir = null)
    {
        GameBoot game = GameBoot.Boot(dataDir);
        game.Wait();
        // The agreement appears only for a new player; a second start finds it closed.
        game.Run("call DialogAgreementController.OnTap_YES");
        game.Wait();
        return game;
    }

    [Fact]
    public void NewPlayerAgreesLogsInWithDataAndTheTitleTapLoadsAssetBundleScene()
    {
        List<string> scenes = new List<string>();
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> record = (scene, mode) => scenes.Add(scene.name);
        SceneManager.sceneLoaded += record;
        GameBoot game = LogInNewPlayer();

        WebModelData data = WebModelData.GetInstance;
        Assert.Single(game.Server.State.Users);
        Assert.True(data.UserAccount.IsLoggedIn);
        Assert.Equal(Localization.Get("DEFAULT_ACCOUNT_NAME"), data.UserInfos.nickname);
        Assert.NotEmpty(data.UserInfos.card);
        Assert.NotNull(data.UserInfos.CurrentDeck);
        Assert.True(data.MasterData.IsLoaded);
        // The bundle URI is built on the server's base address.
        Assert.StartsWith(game.Server.BaseUri.ToString(), GameConfig.BundleURI);
        Assert.Equal("TopScene", SceneManager.GetActiveScene().name);

        // The title tap loads the asset bundle scene.
        Host.Tap();
        game.Wait();
        SceneManager.sceneLoaded -= record;
        Assert.Contains("AssetBundleScene", scenes);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASecondStartWithTheSameDataLogsTheSameUserIn()
    {
        // The second Boot reuses the first's data directory; one server user means no new account
        // was made.
        string dataDir = LogInNewPlayer().DataDir;
        string viewId = WebModelData.GetInstance.UserInfos.view_id;
        GameBoot game = GameBoot.Boot(dataDir);
        game.Wait();
        Assert.False(DialogManager.GetInstance.AgreementController.IsOpen);
        Assert.True(WebModelData.GetInstance.UserAccount.IsLoggedIn);
        Assert.Equal(viewId, WebModelData.GetInstance.UserInfos.view_id);
        Assert.Single(game.Server.State.Users);
    }

    [Fact]
    public void VersionCheckFailuresShowTheirDialogAndResetAndMaintenanceEndsInMaintenanceScene()
    {
        GameBoot game = GameBoot.Boot(null);
        // Set before the wait, so the start's first request for the init file fails.
        game.Server.FailPaths.Add("/android.init.json");
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), OK.Content.text);

        game.Server.FailPaths.Clear();
        // A pattern of another version makes the check fail with the version dialog.
        game.Server.InitVersionPattern = "2.0.X";
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        // The version dialog's OK writes the market URL to standard error; it is restored before
        // the assertion, so a failing assertion does not leave it redirected.
        System.Console.SetError(log);
        OK.OnTap_OK();
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_MSG_VERSION_CHECK_FAILED_ANDROID"), OK.Content.text);
        OK.OnTap_OK();
        System.Console.SetError(stderr);
        Assert.Contains(GameConfig.AppMarketURL, log.ToString());
        // A key whose pattern matches only a part of 1.0.6 is another version's.
        game.Server.InitVersionPattern = "0.X";
        // The earlier OK reset the start, which checks again with the new pattern.
        game.Wait();
        Assert.True(OK.IsOpen);
        Assert.Equal(Localization.Get("ERROR_MSG_VERSION_CHECK_FAILED_ANDROID"), OK.Content.text);
        OK.OnTap_OK();

        game.Server.InitVersionPattern = "1.0.X";
        // With a matching pattern and maintenance on, the start ends in the maintenance scene.
        game.Server.Maintenance = true;
        game.Wait();
        Assert.Equal("MaintenanceScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BundleUrlFailureShowsTheNetworkDialog()
    {
        GameBoot game = GameBoot.Boot(null);
        // Failing the bundle URL file leaves BundleURI unset.
        game.Server.FailPaths.Add("/android.1.0.6.txt");
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), OK.Content.text);
        Assert.Null(GameConfig.BundleURI);
    }

    [Fact]
    public void AKnownDeviceIsAskedAndNoOrADeclinedAgreementResets()
    {
        GameBoot game = LogInNewPlayer();
        // Without account.dat, the server still knowing the device makes the start ask whether to
        // use it.
        File.Delete(Path.Combine(game.DataDir, "account.dat"));
        game = GameBoot.Boot(game.DataDir);
        game.Wait();
        Assert.Equal(Localization.Get("Dialog_Device_Exist_Message"), DialogManager.GetInstance.YESNOController.Content.text);
        // NO while the server still holds the user brings the same question back.
        DialogManager.GetInstance.YESNOController.OnTap_NO();
        game.Wait();
        Assert.True(DialogManager.GetInstance.YESNOController.IsOpen);

        // With the server's users gone, NO leads to the agreement; declining it reopens it and
        // creates no user.
        game.Server.State.Users.Clear();
        DialogManager.GetInstance.YESNOController.OnTap_NO();
        game.Wait();
        game.Run("call DialogAgreementController.OnTap_NO");
        game.Wait();
        Assert.True(DialogManager.GetInstance.AgreementController.IsOpen);
        Assert.Empty(game.Server.State.Users);
    }

    [Fact]
    public void ARefusedLoginShowsTheNetworkDialog()
    {
        GameBoot game = GameBoot.Boot(null);
        // A failed login shows the network dialog and sets FailedToLogIn.
        game.Server.FailPaths.Add("/api/user/login");
        game.Wait();
        game.Run("call DialogAgreementController.OnTap_YES");
        game.Wait();
        Assert.True(OK.IsOpen);
        Assert.True(Object.FindObjectOfType<LoginController>().FailedToLogIn);
    }

    [Fact]
    public void NameEntryRefusesAnEmptyNameAndAcceptsATypedOne()
    {
        GameBoot game = GameBoot.Boot(null);
        game.Wait();
        NewUserCreatorUIController names = Object.FindObjectOfType<NewUserCreatorUIController>();
        names.DoNewUserCreation();
        // The name entry needs a frame to start, and stays processing while open.
        Host.Frame();
        Assert.True(names.IsProcessing);
        // An empty name is refused with a dialog, and processing goes on.
        names.OnTap_ValidateName();
        Assert.Equal(Localization.Get("ERROR_MSG_USERNAME_EMPTY"), OK.Content.text);
        // The text command types a name into NameText before validating again.
        game.Run("text NewUserCreatorUIController.NameText Alice");
        names.OnTap_ValidateName();
        game.Wait();
        Assert.False(names.IsProcessing);
        Assert.Equal("Alice", names.UserName);
    }
}
