/*
 * Covers the main scene's present box, the stamina and box-expansion shops, the web view and the
 * sound. LogInAgain and MainSceneTests.NextStart reach the main scene with server data prepared
 * beforehand, and Present builds presents dated some days back. Rows reads the visible present
 * rows, and Playing finds the single audio source playing a clip.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The present box, the stamina and box shops, the web view and the sound (issue #5, jobs e-h).</summary>
public class MainSceneDialogTests
{
    static DialogManager Dialogs { get { return DialogManager.GetInstance; } }

    static UserInfos Player { get { return WebModelData.GetInstance.UserInfos; } }

    /// <summary>Logs a new player in, changes its account on the server, and starts again with the same data.</summary>
    static GameBoot LogInAgain(Action<User> change)
    {
        GameBoot first = LoginTests.LogInNewPlayer();
        // The change is written to server.json in the data directory before Stop, and the next
        // Boot on that directory logs the same player in.
        change(first.Server.State.Users[0]);
        first.Server.State.Save(Path.Combine(first.DataDir, "server.json"));
        first.Stop();
        GameBoot game = GameBoot.Boot(first.DataDir);
        game.Wait();
        return game;
    }

    static Present Present(int id, string title, int type, int objectID, int num, double daysAgo)
    {
        // create_at holds Unix seconds of now less the given days.
        return new Present { id = id, title = title, message = title + "!", object_type = type, object_id = objectID, num = num, create_at = DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeSeconds() };
    }

    static UIPresentEntry[] Rows()
    {
        // Rows without a model are left out, so only listed presents count.
        return GameBoot.Live<UIPresentEntry>().Where(r => r.gameObject.activeInHierarchy && r.Model != null).ToArray();
    }

    [Fact]
    public void PresentBoxListsTimeLeftWarnsBeforeATicketAndTakesPresents()
    {
        GameBoot game = LogInAgain(u =>
        {
            u.present.Clear();
            // The ages sit around the time-left display: 23 hours old shows 59 days left, 12.5
            // hours short of 60 days shows 12 hours left, 61 days old shows Expired.
            u.present.Add(Present(1, "Orbs", 3, 2, 5, 1 - 1 / 24.0));
            u.present.Add(Present(2, "Ticket", 5, 1, 1, 60 - 12.5 / 24));
            u.present.Add(Present(3, "Coins", 3, 1, 100, 61));
        });
        UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Present);
        game.Wait();
        Assert.Equal(new[] { "Orbs", "Ticket", "Coins" }, Rows().Select(r => r.title.text));
        Assert.Equal(new[] { "5", "1", "100" }, Rows().Select(r => r.num.text));
        Assert.Equal(new[] { "59 days left", "12 hours left", "Expired" }, Rows().Select(r => r.time.text));

        Rows()[1].OnTap_Entry();
        // A ticket present warns first, and the ticket is added only after OK.
        Assert.Equal(Localization.Get("Shop_ExchangePoint_Dialog_Get_Ticket") + Localization.Get("Shop_ExchangePoint_Dialog_Warning"), Dialogs.OKController.Content.text);
        game.Wait();
        Assert.Empty(Player.ticket);
        Dialogs.OKController.OnTap_OK();
        game.Wait();
        Assert.Single(Player.ticket);

        int orbs = Player.GetTotalPurchaseItemCount();
        // Added on the server alone; it shows after the next take, so that take's answer rebuilds
        // the list from the server.
        game.Server.State.Users[0].present.Add(Present(4, "Stones", 4, 1, 3, 0));
        Rows()[0].OnTap_Entry();
        game.Wait();
        Assert.Equal(orbs + 5, Player.GetTotalPurchaseItemCount());
        Assert.Equal(new[] { "Coins", "Stones" }, Rows().Select(r => r.title.text));
        // The server keeps the expired Coins and the new Stones.
        Assert.Equal(new[] { 3, 4 }, game.Server.State.Users[0].present.Select(p => p.id));
        // A stone present gives the stones themselves.
        Rows()[1].OnTap_Entry();
        game.Wait();
        Assert.Equal(3, Player.GetStoneCount(1));
        Assert.Empty(Host.Errors);
    }

    // A card's and a gadget's row hold their icon as an item's does, so every row is listed and back leaves the box; the
    // start names the second row as the list orders it.
    [Fact]
    public void CardAndGadgetPresentsAreListedInTheBoxAndBackLeavesIt()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        game.Server.State.Users[0].present.AddRange(new[] { Present(1, "Hero", 1, 10010020, 1, 0), Present(2, "Sword", 2, 1, 1, 0), Present(3, "Coins", 3, 1, 100, 0) });
        game.Server.State.Save(Path.Combine(game.DataDir, "server.json"));
        game = MainSceneTests.NextStart(game);
        game.Run("call UIMenuManager.OpenMenu Present");
        game.Wait();
        Assert.Equal(new[] { "Hero", "Sword", "Coins" }, Rows().Select(r => r.title.text));
        Assert.Contains("#2 MainUI_PresentScene/Present/EntryHolder/PresentEntry(Clone): 1 | Sword", game.Run("show UIPresentEntry"));
        // Escape acts as back.
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.Equal(UIMenuDefinitions.Menu.Home, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StaminaIsRefusedWhenFullAndBoughtForAnOrbOnceTheOrbsAllowAndTheBoxExpandsByFive()
    {
        GameBoot game = LogInAgain(u => { });
        User account = game.Server.State.Users[0];
        DialogStaminaController stamina = Dialogs.StaminaController;
        // Opened with stamina still full, so YES is refused.
        stamina.Open(DialogStaminaController.StaminaMode.StaminaRecovery);
        Assert.Equal(Localization.Get("StaminaShop_Title_StaminaRecovery"), stamina.TitleText.text);
        stamina.OnClick_YES();
        Assert.Equal(Localization.Get("ERROR_MSG_STAMINA_ALREADY_FULL"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();

        // Stamina spent, and no orbs left on the server: the purchase is refused.
        account.data.stamina = 10;
        Player.SetStamina(10);
        // Items 2 and 3 are zeroed on the server, leaving no orbs to pay with.
        account.data.item.ForEach(i => i.num = i.id == 2 || i.id == 3 ? 0 : i.num);
        stamina.OnClick_YES();
        game.Wait();
        Assert.True(stamina.IsOpen);
        Assert.Equal(10, Player.stamina);

        // One of item 2 pays the recovery, leaving no purchase items.
        account.data.item.Find(i => i.id == 2).num = 1;
        stamina.OnClick_YES();
        game.Wait();
        Assert.False(stamina.IsOpen);
        Assert.Equal(Localization.Get("StaminaShop_Success"), Dialogs.OKController.Content.text);
        Assert.Equal(Player.max_stamina, Player.stamina);
        Assert.Equal(Player.max_stamina, account.data.stamina);
        Assert.Equal(0, Player.GetTotalPurchaseItemCount());
        // The loading icon is closed once the purchase succeeds.
        Assert.False(Dialogs.LoadingIconController.IsOpen);
        Dialogs.OKController.OnTap_OK();
        stamina.Open(DialogStaminaController.StaminaMode.StaminaRecovery);
        stamina.OnClick_YES();
        Assert.Equal(Localization.Get("ERROR_MSG_STAMINA_ALREADY_FULL"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();
        stamina.Close();

        int size = Player.GetCardInventorySize();
        Dialogs.InventoryExpandController.Open();
        // The dialog previews the box size plus five before YES.
        Assert.Equal((size + 5).ToString(), Dialogs.InventoryExpandController.ResultInventoryCount.text);
        Dialogs.InventoryExpandController.OnClick_YES();
        game.Wait();
        Assert.Equal(size + 5, Player.GetCardInventorySize());
        Assert.Equal(Localization.Get("InventoryShop_Success"), Dialogs.OKController.Content.text);
        // Neither the loading icon nor the expansion's processing flag remains.
        Assert.False(Dialogs.LoadingIconController.IsOpen || Dialogs.InventoryExpandController.IsInProcess);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WebViewShowsTheContractPageAndHtmlAndEscapeClosesIt()
    {
        GameBoot game = LogInAgain(u => u.data.tutorial = (int)TutorialManager.TutorialSteps.Finished);
        DialogWebViewController web = Dialogs.WebViewController;
        DialogWebViewController.Open_SCT();
        // The page needs two frames to load and show.
        Host.Frames(2);
        UniWebView page = web.WebViews[GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS];
        Assert.Equal(Localization.Get("WebView_Title_Contract"), web.TitleText.text);
        Assert.Equal(GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS, page.LoadedURL);
        Assert.True(page.IsShowing);

        Host.PressKey(KeyCode.Escape);
        // Waits up to 900 frames for both the dialog and the page to close.
        BattleTests.Until(() => !(web.IsOpen || page.IsShowing), 900);
        Assert.False(web.IsOpen || page.IsShowing);

        web.OpenHTMLString("<p>Rates</p>", "Rates", false);
        Host.Frames(2);
        // The one web view holding HTML, loaded with the given string.
        UniWebView html = web.WebViews.Values.Single(v => v.LoadedHTML != null);
        Assert.Equal("<p>Rates</p>", html.LoadedHTML);
        Assert.True(web.IsOpen && html.IsShowing);
        web.OnTapCLOSE();
        Assert.False(html.IsShowing);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SoundPlaysBgmSeAndVoiceOverPlaceholderClipsAtTheSavedVolumesAndTapsShowTheTouchEffect()
    {
        GameBoot game = GameBoot.Boot(null);
        // Set before the first wait, so the volumes are in place when the sound starts.
        PlayerPrefsHelper.SetBGMVolume(0.25f);
        PlayerPrefsHelper.SetSEVolume(0.5f);
        PlayerPrefsHelper.SetVoiceVolume(0.75f);
        game.Wait();
        game.Run("call DialogAgreementController.OnTap_YES");
        game.Wait();
        Host.Tap();
        game.Wait();
        SoundManager.PlayBGM("title");
        game.Wait();
        AudioSource bgm = SoundManager.GetInstance.BGMAudioSource;
        Assert.True(bgm.isPlaying && bgm.clip.name == "title" && bgm.volume == 0.25f);

        // A new button with UIButtonSound plays the se1 clip on click at the SE volume.
        new GameObject("Button", typeof(Button), typeof(UIButtonSound)).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0.5f, Playing("se1").volume);

        UISoundHelper.VoicePlay(1001, 3);
        // The voice waits until a voice plays.
        BattleTests.Until(() => SoundManager.VoicePlayingCheck(), 900);
        Assert.Equal(0.75f, Playing("v_100103").volume);

        // A cue with no clip leaves the music silent.
        SoundManager.FadeOutFadeInBGM("bgm_event_03");
        game.Wait();
        Assert.False(bgm.isPlaying);
        // The missing clip logs no exception.
        Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));

        // A tap shows the touch effect after a frame.
        Host.Tap();
        Host.Frame();
        Assert.Contains(InputTouchEffect.GetInstance.Holder.GetComponentsInChildren<Animator>(), fx => fx.gameObject.activeSelf);
    }

    static AudioSource Playing(string clip)
    {
        // Single fails if no source, or more than one, plays the clip.
        return SoundManager.GetInstance.GetComponentsInChildren<AudioSource>().Single(a => a.isPlaying && a.clip.name == clip);
    }
}
