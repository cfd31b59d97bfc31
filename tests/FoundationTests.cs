/*
 * Boots the game and checks its foundation: the start scene with its base scene, scene loading
 * through the loading scene, loading locks that hold back the reveal, the OK, YES/NO and
 * loading-icon dialogs, and time scaling. Each test starts from Boot, then drives frames through
 * Host and asserts on the static managers, the scene list and Host.Errors. These managers and
 * scenes are shared by the whole process, so the assembly attribute turns off parallel test runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FoundationTests
{
    /// <summary>
    /// Passes no data directory, so each test starts as a new player, and returns only after Wait
    /// lets the start settle.
    /// </summary>
    static GameBoot Boot()
    {
        GameBoot game = GameBoot.Boot(null);
        game.Wait();
        return game;
    }

    [Fact]
    public void Scene0BootsWithBaseSceneOnceAndTheWorldReady()
    {
        Boot();
        Assert.Equal("TopScene", SceneManager.GetActiveScene().name);
        Assert.True(SceneHelper.IsSceneLoaded("BaseScene"));
        // A single BaseContainer shows the base scene was loaded once, not once per scene.
        Assert.Single(Object.FindObjectsOfType<BaseContainer>());
        Assert.True(StatusBarManager.IsShown);
        Assert.True(WorldManager.GetInstance.IsReady);
        Assert.False(ScreenManager.GetInstance.IsFaded);
        // Host.Errors gathers the error messages logged while the game runs, so empty means the
        // start logged none.
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LoadLevelGoesThroughLoadingSceneAndKeepsBaseScene()
    {
        GameBoot game = Boot();
        Host.Scenes["BattleScene"] = () => SceneTable.Root("SceneController", typeof(BootSceneController));
        List<string> loads = new List<string>();
        // Records each loaded scene with its mode; the handler is removed after the wait so later
        // tests record nothing.
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> record = (scene, mode) => loads.Add(scene.name + " " + mode);
        SceneManager.sceneLoaded += record;
        int releases = 0;
        // Counts action-panel releases, so the test can show that the loading scene's input reset
        // fires none.
        InputManager.GetInstance.ActionPanel.OnRelease += () => releases++;
        // A lock whose owner was destroyed without releasing it holds neither the load nor IsReady.
        MonoBehaviour owner = new GameObject("owner").AddComponent<BootSceneController>();
        WorldManager.GetInstance.AddLoadingLock(owner);
        Object.DestroyImmediate(owner.gameObject);

        // The load starts at once and drops IsReady, so the second LoadLevel below, made while it
        // runs, is refused with the logged error the next assertion finds.
        WorldManager.LoadLevel("BattleScene", true);
        Assert.False(WorldManager.GetInstance.IsReady);
        WorldManager.LoadLevel("TopScene", true);
        Assert.Contains(Host.Errors, e => e.Contains("WorldManager is not ready : TopScene"));
        game.Wait();
        SceneManager.sceneLoaded -= record;
        // The loading scene's input reset releases nothing, as nothing was pressed.
        Assert.Equal(0, releases);

        // Both scenes load in Single mode, the loading scene first, yet a single BaseContainer is
        // still found afterwards, so the base scene outlives both loads.
        Assert.Equal(new[] { "LoadingScene Single", "BattleScene Single" }, loads);
        Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<BaseContainer>());
        Assert.False(StatusBarManager.IsShown);
        Assert.True(WorldManager.GetInstance.IsReady);
    }

    [Fact]
    public void LoadingLockHoldsTheRevealUntilReleasedOrItsOwnerIsDestroyed()
    {
        GameBoot game = Boot();
        WorldManager world = WorldManager.GetInstance;
        MonoBehaviour owner = new GameObject("owner").AddComponent<BootSceneController>();
        // The same owner locks twice; one release leaves the world unready over five frames, so
        // the adds are counted, and only the owner's destruction clears what is left.
        world.AddLoadingLock(owner);
        world.AddLoadingLock(owner);
        // Starts the reveal that the lock holds back.
        world.SimulateSceneChange();
        game.Wait();
        Assert.False(world.IsReady);

        world.ReleaseLoadingLock(owner);
        Host.Frames(5);
        Assert.False(world.IsReady);
        // Object.Destroy acts at the end of a frame, so the wait is needed before IsReady can turn
        // true.
        Object.Destroy(owner.gameObject);
        game.Wait();
        Assert.True(world.IsReady);
    }

    [Fact]
    public void DialogsShowTheirTextRunTheirActionsAndClose()
    {
        Boot();
        List<string> taps = new List<string>();
        DialogManager.OpenDialog_OK("Hello", () => taps.Add("ok"));
        // The OK dialog is checked only after a frame, while the YES/NO text below is asserted
        // without one.
        Host.Frame();
        DialogOKController ok = DialogManager.GetInstance.OKController;
        Assert.True(ok.gameObject.activeInHierarchy);
        Assert.Equal("Hello", ok.Content.text);
        Assert.True(ok.IsOpen);
        ok.OnTap_OK();
        Assert.False(ok.gameObject.activeSelf);

        DialogYESNOController yesNo = DialogManager.GetInstance.YESNOController;
        DialogManager.OpenDialog_YESNO("Sure?", () => taps.Add("yes"), () => taps.Add("no"));
        Assert.Equal("Sure?", yesNo.Content.text);
        yesNo.OnTap_YES();
        DialogManager.OpenDialog_YESNO("Again?", () => taps.Add("yes"), () => taps.Add("no"));
        yesNo.OnTap_NO();
        Assert.Equal(new[] { "ok", "yes", "no" }, taps);
        // LastResult keeps the last button tapped, NO from the second dialog.
        Assert.Equal(DialogYESNOController.Results.NO, yesNo.LastResult);
        Assert.False(yesNo.IsOpen);
    }

    [Fact]
    public void LoadingIconStaysUntilEveryOpenIsClosed()
    {
        Boot();
        DialogLoadingIconController icon = DialogManager.GetInstance.LoadingIconController;
        // Two opens and one close leave a count of 1, and the icon stays up until the count
        // reaches 0.
        DialogManager.OpenDialog_LoadingIcon();
        DialogManager.OpenDialog_LoadingIcon();
        DialogManager.CloseDialog_LoadingIcon();
        Assert.Equal(1, icon.LockCount);
        Assert.True(icon.gameObject.activeSelf);
        DialogManager.CloseDialog_LoadingIcon();
        Assert.Equal(0, icon.LockCount);
        Assert.False(icon.gameObject.activeSelf);
    }

    [Fact]
    public void TimeScaleLerpsOnUnscaledTimeAndTimedActionsRunOnScaledTime()
    {
        GameBoot game = Boot();
        TimeManager time = TimeManager.GetInstance;
        time.SetTimeScale(0.5f);
        Assert.Equal(0.5f, Time.timeScale);

        bool done = false;
        // The action waits one second of scaled time: at half speed, 45 frames fall short and 16
        // more pass it.
        time.DoTimedAction(1f, () => done = true);
        Host.Frames(45);
        Assert.False(done);
        Host.Frames(16);
        Assert.True(done);

        // Lerps to 0 over 0.2 seconds; a scale reaching 0 would stop scaled time, so the lerp must
        // run on unscaled time to finish. After 3 frames the scale lies between 0.2 and 0.3, after
        // 7 it is 0 and the manager has disabled itself.
        time.SetTimeScale(0f, 0.2f);
        Host.Frames(3);
        Assert.InRange(Time.timeScale, 0.2f, 0.3f);
        Host.Frames(4);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(time.enabled);

        // A full scene load, with no lerp running, brings back normal speed.
        time.SetTimeScale(0.5f);
        WorldManager.LoadLevel("TopScene");
        game.Wait();
        Assert.Equal(1f, Time.timeScale);
    }
}
