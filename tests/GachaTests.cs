/*
 * Exercises the gacha menu for a player past the tutorial: the listed gachas with banners and
 * prices, the rate, contract and shop pages, single, ten and hero-point draws, and a draw's
 * refusals and network failure. OpenGacha sets the hero points on both the server profile and the
 * device, then opens the menu; Draw plays a whole draw by checking the dialogs and menus after
 * each wait. Server item counts are read from game.Server.State, the device's copies from
 * WebModelData.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class GachaTests
{
    static DialogManager Dialogs { get { return DialogManager.GetInstance; } }

    static UserInfos User { get { return WebModelData.GetInstance.UserInfos; } }

    /// <summary>
    /// The profile of the only server user, the player who logged in.
    /// </summary>
    static GameServer.Profile ServerUser(GameBoot game)
    {
        return game.Server.State.Users[0].data;
    }

    // A player past the tutorial with hero points (on the server and as the login gave them), in the gacha menu.
    static MainUI_GachaController OpenGacha(out GameBoot game, int heroPoints = 0)
    {
        game = MainSceneTests.NextStart(MainSceneTests.FirstStart());
        // Item 4 and HeroPoint are set together so the server's count and the device's agree
        // before any draw.
        ServerUser(game).item.Find(i => i.id == 4).num = heroPoints;
        User.SetItemCount(MasterData_Item.Items.HeroPoint, heroPoints);
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Gacha();
        game.Wait();
        return Object.FindObjectOfType<MainUI_GachaController>();
    }

    // Taps a price button and YES, then plays the reveal: a tap for the pattern, each details dialog closed in turn,
    // each bonus dialog closed, the result menu closed. Returns the names the card or gadget details dialogs showed;
    // results gets each bonus dialog's text and the result menu's row count. scroll pages to the next gacha mid-draw.
    static List<string> Draw(GameBoot game, MainUI_GachaController gacha, MainUI_GachaButtonEntry button, List<string> results = null, bool scroll = false)
    {
        // The price button opens the YES/NO confirm, and YES starts the draw.
        button.OnTap_Entry();
        Dialogs.YESNOController.OnTap_YES();
        if (scroll)
        {
            // Pages to the next gacha right after YES, while the draw still waits on the server.
            gacha.ScrollRect.GoToSubDivision(1);
        }
        List<string> shown = new List<string>();
        // Capped at 100 waits so a draw that never ends stops the loop instead of hanging the
        // test; it runs while a draw executes or the result menu is up.
        for (int i = 0; i < 100 && (gacha.IsExecutingGacha || UIMenuManager.GetInstance.CurrentMenu.MenuType == Menu.GashaResult); i++)
        {
            game.Wait();
            // Details dialogs are handled first, then bonus OK dialogs, then the result menu, so
            // each reveal is closed before the later steps are read.
            if (Dialogs.CardDetailController.IsOpen)
            {
                shown.Add(Dialogs.CardDetailController.Details.Name.text);
                Dialogs.CardDetailController.Close();
            }
            else if (Dialogs.GadgetDetailController.IsOpen)
            {
                shown.Add(Dialogs.GadgetDetailController.CardName.text);
                Dialogs.GadgetDetailController.Close();
            }
            else if (Dialogs.OKController.IsOpen)
            {
                results?.Add(Dialogs.OKController.Content.text);
                Dialogs.OKController.OnTap_OK();
            }
            else if (!gacha.IsExecutingGacha && UIMenuManager.GetInstance.CurrentMenu.MenuType == Menu.GashaResult)
            {
                results?.Add("rows " + GameBoot.Live<MainUI_GachaResultEntry>().Count(e => e.gameObject.activeSelf));
                Object.FindObjectOfType<MainUI_GachaResultController>().OnTap_Next();
            }
            else if (gacha.IsExecutingGacha)
            {
                // A tap moves the reveal on when no dialog waits.
                Host.Tap();
            }
        }
        return shown;
    }

    [Fact]
    public void TheMenuListsTheOpenGachasWithBannersPricesAndTheFreeRowAndOpensTheRateContractAndShopPages()
    {
        MainUI_GachaController gacha = OpenGacha(out GameBoot game, 100);
        Assert.Equal(new[] { "Hero Gacha", "Hero Point Gacha" }, gacha.GachaEntries.Select(e => e.Gacha.name));
        // The Hero Gacha's single and ten-draw prices.
        Assert.Equal(new[] { "50", "500" }, gacha.GachaEntries[0].Buttons.Select(b => b.ValueText.text));
        // The free gacha's extra row: as many draws as the points pay (10 of 10 points each), at the per-draw price.
        Assert.Equal(new[] { "30", "100" }, gacha.GachaEntries[1].Buttons.Select(b => b.ValueText.text));
        Assert.Equal("gacha_1.png", gacha.GachaEntries[0].Banner.texture.name);
        Assert.Equal("Draw heroes.", gacha.GachaDescriptionText.text);
        gacha.ScrollRect.GoToSubDivision(1);
        game.Wait();
        Assert.Equal("Draw heroes and gadgets with Hero Points.", gacha.GachaDescriptionText.text);

        // A banner's gacha is scrolled to when the menu opens.
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Home();
        game.Wait();
        // ParameterID names the gacha to scroll to, here the second page.
        BannerManager.GetInstance.ParameterID = 2;
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Gacha();
        game.Wait();
        Assert.Equal(1, gacha.ScrollRect.CurrSubDivision);

        gacha.OnTap_Rate();
        game.Wait();
        Assert.True(Dialogs.WebViewController.IsOpen);
        // The rate page's URL ends with the gacha's id.
        Assert.Contains(Object.FindObjectsOfType<UniWebView>(), w => w.LoadedURL.EndsWith("gacha/2"));
        Dialogs.WebViewController.OnTapCLOSE();
        game.Wait();
        gacha.OnTap_ContractButton();
        game.Wait();
        Assert.Contains(Object.FindObjectsOfType<UniWebView>(), w => w.LoadedURL.EndsWith("sct"));
        Dialogs.WebViewController.OnTapCLOSE();
        game.Wait();
        gacha.OnTap_PurchaseOrb();
        game.Wait();
        Assert.True(Dialogs.ShopController.IsOpen);
    }

    [Fact]
    public void ASingleAndATenDrawChargeTheServerRevealEachCardListTheResultsAndFillTheBox()
    {
        MainUI_GachaController gacha = OpenGacha(out GameBoot game);
        // 550 of item 2 pays the single's 50 and the ten's 500, ending at 0.
        ServerUser(game).item.Find(i => i.id == 2).num = 550;
        int cards = User.card.Count;
        // Paging while the draw waits on the server fades the description and leaves the draw running.
        List<string> shown = Draw(game, gacha, gacha.GachaEntries[0].Buttons[0], scroll: true);
        Assert.Single(shown);
        Assert.Equal(500, ServerUser(game).item.Find(i => i.id == 2).num);
        // The device's FreePurchaseItem count follows the server's item 2.
        Assert.Equal(500, User.GetItemCount(MasterData_Item.Items.FreePurchaseItem));
        // The revealed card is the newest one in the box.
        Assert.Equal(shown[0], User.card.Last().Card.card_name);

        List<string> results = new List<string>();
        shown = Draw(game, gacha, gacha.GachaEntries[0].Buttons[1], results);
        Assert.Equal(10, shown.Count);
        // The ten draw shows two bonus dialogs, then a result menu of 10 rows.
        Assert.Equal(new[] { "Bonus: you received 1000 x Coin.", "Bonus: you received 10 x Hero Point.", "rows 10" }, results);
        Assert.Equal(0, ServerUser(game).item.Find(i => i.id == 2).num);
        // The expected coin count includes the 1000-coin bonus the dialog names.
        Assert.Equal(1000 + 1000, ServerUser(game).item.Find(i => i.id == 1).num);
        // Eleven new cards: one from the single and ten from the ten draw.
        Assert.Equal(cards + 11, ServerUser(game).card.Count);
        // The device's card ids match the server's, in the same order.
        Assert.Equal(ServerUser(game).card.Select(c => c.id), User.card.Select(c => c.id));
        Assert.Equal(Menu.Gasha, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Equal(2, gacha.GachaEntries.Count);

        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeroPointGachaRevealsGadgetsAndItsFreeRowDrawsAsManyAsThePointsPay()
    {
        MainUI_GachaController gacha = OpenGacha(out GameBoot game, 120);
        int gadgets = User.gadget.Count;
        // The 30-point row draws three gadgets, taking 120 points down to 90.
        Assert.Equal(new[] { "Iron Sword", "Steel Sword", "Iron Sword" }, Draw(game, gacha, gacha.GachaEntries[1].Buttons[0]));
        Assert.Equal(gadgets + 3, User.gadget.Count);
        Assert.Equal(90, ServerUser(game).item.Find(i => i.id == 4).num);

        gadgets = User.gadget.Count;
        int cards = User.card.Count;
        List<string> results = new List<string>();
        gacha.GachaEntries[1].Buttons[1].OnTap_Entry();
        // With 90 points the free row offers 90 / 10 = 9 draws at 90 points.
        Assert.Equal(string.Format(Localization.Get("Gasha_Play_Confirm"), 9, 90, "Hero Point"), Dialogs.YESNOController.Content.text);
        List<string> shown = Draw(game, gacha, gacha.GachaEntries[1].Buttons[1], results);
        // The nine draws may mix cards and gadgets, so their sum is counted.
        Assert.Equal(9, User.gadget.Count - gadgets + User.card.Count - cards);
        Assert.Equal(9, shown.Count);
        // This draw shows no bonus dialogs, only the result menu.
        Assert.Equal(new[] { "rows 9" }, results);
        Assert.Equal(0, ServerUser(game).item.Find(i => i.id == 4).num);
        Assert.Equal(0, User.GetFreeGachaPoints());
        Assert.Empty(Host.Errors);
    }

    // The rule of the API layer: the server's error code is told in its own words and the player stays where they are;
    // only a request with no answer is a network failure, whose OK resets the game.
    [Fact]
    public void AFullBoxAndTooFewOrbsAreRefusedAndOnlyADrawWithNoAnswerResets()
    {
        MainUI_GachaController gacha = OpenGacha(out GameBoot game);
        // A box limit equal to the cards held makes the box full.
        User.SetItemCount(MasterData_Item.Items.CardInventoryMax, User.card.Count);
        gacha.GachaEntries[0].Buttons[0].OnTap_Entry();
        Dialogs.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_CARD_MAX_COUNT"), Dialogs.OKController.Content.text);
        // The refusal leaves the server's 50 of item 2 untouched.
        Assert.Equal(50, ServerUser(game).item.Find(i => i.id == 2).num);
        Dialogs.OKController.OnTap_OK();

        User.SetItemCount(MasterData_Item.Items.CardInventoryMax, 50);
        // 49 is one short of the single's price of 50.
        ServerUser(game).item.Find(i => i.id == 2).num = 49;
        int cards = ServerUser(game).card.Count;
        gacha.GachaEntries[0].Buttons[0].OnTap_Entry();
        Dialogs.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_NOT_ENOUGH_ITEMS"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();
        game.Wait();
        // After the refusal the player stays in the gacha menu.
        Assert.Equal(Menu.Gasha, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Equal(cards, ServerUser(game).card.Count);
        Assert.Equal(49, ServerUser(game).item.Find(i => i.id == 2).num);

        // The server gives no answer to the draw.
        game.Server.FailPaths.Add("/api/gacha/draw");
        gacha.GachaEntries[0].Buttons[0].OnTap_Entry();
        Dialogs.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();
        game.Wait();
        // The network dialog's OK resets the game to the start scene.
        Assert.Equal("TopScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The full box logs no API error; the request with no answer logs both its failure and an
        // API error with code -1.
        Assert.Equal(new[] { "API error : ERROR_NOT_ENOUGH_ITEMS", "No answer from API : gacha/draw", "API error : -1" }, Host.Errors);
    }
}
