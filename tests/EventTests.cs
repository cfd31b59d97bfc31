/*
 * Opens the Spring Festival's event top for a player booted past the tutorial, with the event
 * points and cleared challenge ids seeded on the server before the client loads them. The tests
 * then check the texts, music and menus of the event top. They spend points in the exchange, with
 * each cost read off the point count, and claim an event challenge. The client's counts are
 * compared with the server user's items after each step. TextOf reads a visible Text by its
 * GameObject name, and Shown finds the single visible challenge entry for a challenge id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class EventTests
{
    static string TextOf(string name)
    {
        // Active texts only, so a hidden copy with the same name is skipped.
        return GameBoot.Live<Text>().First(t => t.name == name && t.gameObject.activeInHierarchy).text;
    }

    // A player past the tutorial with points of the Spring Festival (event 1001), at its event top.
    static GameBoot AtEventTop(int points, params int[] cleared)
    {
        // Runs nothing before the event top opens.
        return AtEventTop(() => { }, points, cleared);
    }

    // The same, with beforeTop run just before the event top opens (and loads the event's menus).
    static GameBoot AtEventTop(System.Action beforeTop, int points, params int[] cleared)
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        game = GameBoot.Boot(game.DataDir);
        GameServer.Item point = game.Server.State.Users[0].data.item.Find(i => i.id == 1001);
        // num is the points held and total is 100 more, so 250 points show a total of 350.
        point.num = points;
        point.total = points + 100;
        // Challenge ids counted as cleared on the server.
        game.Server.State.Users[0].cleared.AddRange(cleared);
        game.Wait();
        Host.Tap();
        game.Wait();
        EventManager.GetInstance.SetSelectEventID(1, 1001);
        // Runs before OpenEventTop so anything it adds, such as an asset bundle, is there when the
        // event's menus load.
        beforeTop();
        UIMenuManager.GetInstance.OpenEventTop(true);
        game.Wait();
        return game;
    }

    [Fact]
    public void TheEventTopShowsItsDatesAndPointsAndClosesAfterItsDate()
    {
        // Its reward bundle has no challenge popup.
        GameBoot game = AtEventTop(() => AssetBundleManager.AddAssetBundle(AssetBundle.LoadFromMemory(System.Text.Encoding.UTF8.GetBytes("BUNDLE reward\nEvent001001_RewardSceneContainer\tGameObject\n"))), 250);
        Assert.Equal(Menu.EventTopScene, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        // Opening the event top records its rules as read.
        Assert.True(PlayerPrefsHelper.IsEventRuleRead(1001));
        Assert.Equal("250", TextOf("HavingEventPoint"));
        Assert.Equal("350", TextOf("TotalEventPoint"));
        // The event's own scene text words the closing date; the home background is the event's.
        Assert.Equal("The festival ends 2100/01/01 0:00", TextOf("ClosedDateText"));
        Assert.Equal("eg01", MainSceneBGController.GetInstance.HomeBG.texture.name);

        // The rewards open all the same.
        GameBoot.Live<EventUIController>().Single().OnTap_EventRewardButton();
        game.Wait();
        // None of the two event challenges has been claimed yet.
        Assert.Equal(string.Format(Localization.Get("Event_Challenge_Count"), 0, 2), TextOf("_challenge_num_txt"));
        UIMenuManager.GetInstance.Back();
        game.Wait();

        // Past its closing date, only its rewards stay open: the quest button gives the closed dialog, then Home.
        WebModelData.GetInstance.MasterData.Events.Find(e => e.event_id == 1001).closed_at = 1;
        GameBoot.Live<EventUIController>().Single().OnTap_EventQuest();
        Assert.Equal(Localization.Get("Event_Closed"), DialogManager.GetInstance.OKController.Content.text);
        DialogManager.GetInstance.OKController.OnTap_OK();
        game.Wait();
        Assert.Equal(Menu.Home, UIMenuManager.GetInstance.CurrentMenu.MenuType);
    }

    // The event's music plays on its top; back from there to Home the home music plays again.
    [Fact]
    public void BackFromTheEventTopToHomePlaysTheHomeMusicAgain()
    {
        GameBoot game = AtEventTop(0);
        Assert.True(SoundManager.PlayingBGMNameCheck("bgm_event_01"));
        game.Run("call UIBackButtonController.OnTap_Back");
        game.Wait();
        Assert.Equal(Menu.Home, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        // The home music is the track named "2".
        Assert.True(SoundManager.PlayingBGMNameCheck("2"));
    }

    [Fact]
    public void AnExchangeSpendsThePointsForItsRewardAndAnOfferAtItsLimitIsRefused()
    {
        GameBoot game = AtEventTop(400);
        GameServer.User user = game.Server.State.Users[0];
        // Coins are read first so the exchange's reward can be checked as a difference.
        int coins = user.data.item.Find(i => i.id == 1).num;
        GameBoot.Live<EventUIController>().Single().OnTap_EventExchangeButton();
        game.Wait();
        Assert.Equal(Menu.EventType01_Exchange, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        EventUIExchangePointEntry[] shown = GameBoot.Live<EventUIExchangePointEntry>().Where(e => e.gameObject.activeInHierarchy).ToArray();
        // Offers 5 to 8 are listed, sorted here so their order on screen does not matter.
        Assert.Equal(new[] { 5, 6, 7, 8 }, shown.Select(e => e.Model.shopID).OrderBy(id => id));

        shown.Single(e => e.Model.shopID == 6).OnTap_Entry();
        game.Wait();
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        game.Wait();
        // Offer 6 costs 20 points (400 to 380) and gives 500 coins.
        Assert.Equal(380, user.data.item.Find(i => i.id == 1001).num);
        Assert.Equal(coins + 500, user.data.item.Find(i => i.id == 1).num);
        Assert.Equal(380, WebModelData.GetInstance.UserInfos.GetEventPointCount(1001));
        DialogManager.GetInstance.OKController.OnTap_OK();

        // The gadget offer gives the gadget itself.
        shown.Single(e => e.Model.shopID == 7).OnTap_Entry();
        game.Wait();
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        game.Wait();
        // Offer 7 costs 100 points (380 to 280).
        Assert.Equal(280, user.data.item.Find(i => i.id == 1001).num);
        Assert.Contains(WebModelData.GetInstance.UserInfos.gadget, g => g.gadget_id == 3);
        DialogManager.GetInstance.OKController.OnTap_OK();

        // The ticket offer warns first, then gives the ticket.
        shown.Single(e => e.Model.shopID == 8).OnTap_Entry();
        game.Wait();
        // The warning dialog comes before the confirmation, so it is dismissed first.
        DialogManager.GetInstance.OKController.OnTap_OK();
        game.Wait();
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        game.Wait();
        // Offer 8 costs 150 points (280 to 130).
        Assert.Equal(130, user.data.item.Find(i => i.id == 1001).num);
        Assert.Equal(1, user.data.ticket.Single().ticket_id);
        DialogManager.GetInstance.OKController.OnTap_OK();

        // The character offer was already taken on another device: the server refuses it and the list drops it.
        user.bought[5] = 1;
        shown.Single(e => e.Model.shopID == 5).OnTap_Entry();
        game.Wait();
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(Localization.Get("Shop_ExchangePoint_Dialog_AlreadyLimit"), DialogManager.GetInstance.OKController.Content.text);
        // The refused exchange spends no points.
        Assert.Equal(130, user.data.item.Find(i => i.id == 1001).num);
        Assert.DoesNotContain(GameBoot.Live<EventUIExchangePointEntry>(), e => e.gameObject.activeInHierarchy && e.Model.shopID == 5);
    }

    [Fact]
    public void AClearedEventChallengeIsClaimedOnceAndAnotherShowsItsDetails()
    {
        // Challenge 3 starts cleared and unclaimed.
        GameBoot game = AtEventTop(0, 3);
        GameServer.User user = game.Server.State.Users[0];
        int coins = user.data.item.Find(i => i.id == 1).num;
        GameBoot.Live<EventUIController>().Single().OnTap_EventRewardButton();
        game.Wait();
        Assert.Equal(Menu.EventType01_Reward, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Equal(string.Format(Localization.Get("Event_Challenge_Count"), 0, 2), TextOf("_challenge_num_txt"));
        EventUIChallengeEntry cleared = Shown(3);
        Assert.True(cleared.IsCleared);

        cleared.OnTap_Entry();
        game.Wait();
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        game.Wait();
        // The claim gives 300 coins on both the server and the client.
        Assert.Equal(coins + 300, user.data.item.Find(i => i.id == 1).num);
        Assert.Equal(coins + 300, WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.InGameCurrency));
        Assert.Equal(string.Format(Localization.Get("Event_Challenge_Count"), 1, 2), TextOf("_challenge_num_txt"));
        // Done now: a tap on it asks nothing more.
        Shown(3).OnTap_Entry();
        game.Wait();
        // The claimed entry opens no confirmation dialog.
        Assert.DoesNotContain("DialogYESNOController", game.Show());

        // Challenge 5 is not cleared, so a tap opens its details instead of a claim.
        Shown(5).OnTap_Entry();
        game.Wait();
        EventUI_ChallengeDetailsController details = GameBoot.Live<EventType01_RewardManager>().First().DetailsController;
        Assert.Equal("Event001001_ChallengeInfoPopup(Clone)", details.name);
        Assert.Same(details.selfMenu, UIMenuManager.GetInstance.CurrentMenu);
        Assert.Equal("Clear 10 Festival quests.", details.Description.text);
        Assert.Equal("Festival hunter", details.ChallengeEntry.ChallengeTitleText.text);
        Assert.Empty(Host.Errors);
    }

    static EventUIChallengeEntry Shown(int challengeID)
    {
        // Model is checked for null before its id is read. Single throws unless exactly one
        // visible entry has the id.
        return GameBoot.Live<EventUIChallengeEntry>().Single(e => e.gameObject.activeInHierarchy && e.Model != null && e.Model.challenge_id == challengeID);
    }
}
