/*
 * Exercises the card menu and its submenus in a restarted game. AtCardMenu boots a new player past
 * the tutorial, stops, boots again from the same data directory and opens the card menu; each test
 * then drives menus through Do or controller taps and asserts on the current menu type, live UI
 * text and the server's state. Some tests restart a second time from DataDir to check what
 * persists. Each test ends by requiring that Host.Errors stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using UnityEngine;
using Xunit;
using static MainSceneTests;
using Menu = UIMenuDefinitions.Menu;

public class CardTests
{
    /// <summary>
    /// These properties read the singleton on each access, so they follow whichever instance is
    /// live after a restart.
    /// </summary>
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static DialogManager Dialogs { get { return DialogManager.GetInstance; } }

    static UserInfos User { get { return WebModelData.GetInstance.UserInfos; } }

    // A player past the tutorial, started again (no login bonus) and in the card menu; a new one unless dataDir is given,
    // whose cards the restart's migration may mark obtained.
    static GameBoot AtCardMenu(string dataDir = null, bool migrate = false)
    {
        // Only a null dataDir creates a new player; a given dataDir is booted as it is, and
        // migrate is then ignored.
        if (dataDir == null)
        {
            GameBoot first = LoginTests.LogInNewPlayer();
            Host.Tap();
            first.Wait();
            // Saved before the stop, so the second boot starts as a player past the tutorial.
            PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
            if (migrate)
            {
                // The migration flag is set before the stop, so the restart's migration runs on
                // this player's cards.
                PlayerPrefsHelper.SetPostMigrationFlag();
            }
            first.Stop();
            dataDir = first.DataDir;
        }
        // The second boot starts again, so no login bonus is shown; the tap and waits bring
        // MainScene up before the card portal is tapped.
        GameBoot game = GameBoot.Boot(dataDir);
        game.Wait();
        Host.Tap();
        game.Wait();
        Do(game, "MainUI_PortalController.Tap_Character");
        return game;
    }

    static List<T> Shown<T>() where T : Component
    {
        // Components whose object or any parent is inactive are left out.
        return GameBoot.Live<T>().Where(c => c.gameObject.activeInHierarchy).ToList();
    }

    [Fact]
    public void TheCardMenuOpensItsMenusAskingCardOrGadgetFirstWhereTheMenuHasBoth()
    {
        GameBoot game = AtCardMenu();
        // Each tap must reach its menu directly; replacing back to CardMenu and waiting makes the
        // next tap start from the card menu again.
        foreach (var (tap, menu) in new[] { ("OnTap_DeckEdit", Menu.DeckEdition), ("OnTap_Collection", Menu.CardCollection),
            ("OnTap_StoneEvolution", Menu.StoneEvolution), ("OnTap_Characters", Menu.CharacterStatus) })
        {
            Do(game, "MainUI_CardMenuController." + tap);
            Assert.Equal(menu, Menus.CurrentMenu.MenuType);
            Menus.ReplaceMenu(Menu.CardMenu);
            game.Wait();
        }
        // These taps first open ObjectTypeMenu, where the Card or Gadget choice picks the menu.
        // Inventory comes last and is not replaced, so the asserts below run on it.
        foreach (var (tap, type, menu) in new[] { ("OnTap_Combine", "Card", Menu.Combine_BaseSelection), ("OnTap_Evolution", "Gadget", Menu.Evolution_BaseSelection),
            ("OnTap_Sell", "Card", Menu.Sell), ("OnTap_Inventory", "Gadget", Menu.Inventory) })
        {
            Do(game, "MainUI_CardMenuController." + tap);
            Assert.Equal("ObjectTypeMenu", Menus.CurrentMenu.name);
            Do(game, "MainUI_CardMenuController.OnTap_Type" + type);
            Assert.Equal(menu, Menus.CurrentMenu.MenuType);
            if (menu != Menu.Inventory)
            {
                Menus.ReplaceMenu(Menu.CardMenu);
                game.Wait();
            }
        }
        MainUI_InventoryController inventory = Object.FindObjectOfType<MainUI_InventoryController>();
        Assert.True(inventory.GadgetInventory.gameObject.activeSelf);
        Assert.False(inventory.CardInventory.gameObject.activeSelf);
        // Single throws unless the gadget inventory holds exactly one entry.
        Assert.Equal("Iron Sword", inventory.GadgetInventory.gadgetEntries.Single().GadgetModel.Gadget.gadget_name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheInventoryMarksSortsAndFiltersTheCardsAndALongPressShowsDetailsWhoseFavouriteSticksAcrossARestart()
    {
        GameBoot game = AtCardMenu();
        Do(game, "MainUI_CardMenuController.OnTap_Inventory");
        Do(game, "MainUI_CardMenuController.OnTap_TypeCard");
        MainUI_InventoryController inventory = Object.FindObjectOfType<MainUI_InventoryController>();
        List<UICardEntry> entries = inventory.CardInventory.cardEntries;
        // Cards start in id order 3, 2, 1, all marked as in the deck, with 3 of 50 slots used.
        Assert.Equal(new[] { 3, 2, 1 }, entries.Select(e => e.Card.id));
        Assert.All(entries, e => Assert.True(e.Lock_InDeck.activeSelf));
        Assert.Equal("3/50", inventory.CardInventory.CountText.text);

        // Sorted by HP, highest first; then only rarity 4, Aria.
        inventory.OnTap_Sort();
        game.Wait();
        Assert.Equal(Menu.SortCard, Menus.CurrentMenu.MenuType);
        MainUI_CardSortController sort = Object.FindObjectOfType<MainUI_CardSortController>();
        sort.OnTap_SortType(CardInventory_Sort.SortTypes.HP);
        sort.OnTap_Confirm();
        game.Wait();
        Assert.Equal(Menu.Inventory, Menus.CurrentMenu.MenuType);
        // entries is the same list read before the sort, so the new order shows in it.
        Assert.Equal(new[] { "Aria", "Cyra", "Bram" }, entries.Select(e => e.Card.Card.card_name));

        // Aria's details: defence with its passive (+10%), the NEW mark cleared, the favourite kept.
        UserCard aria = entries[0].Card;
        // The card is NEW until its details open; the dialog still shows the NEW mark while prefs
        // already have it cleared.
        Assert.True(PlayerPrefsHelper.IsCardNew(aria.Card));
        entries[0].OnLongPress();
        game.Wait();
        DialogCardDetailController details = Dialogs.CardDetailController;
        Assert.True(details.IsOpen);
        Assert.Equal("Aria", details.Details.Name.text);
        Assert.Equal("110", details.Details.DEF.text);
        Assert.Equal("Guard Up", details.PassiveSkill_Name.text);
        Assert.True(details.NewContainer.activeSelf);
        Assert.False(PlayerPrefsHelper.IsCardNew(aria.Card));
        // Toggling favourite in the dialog updates the inventory entry's icon at once.
        details.OnToggle(true);
        Assert.True(entries[0].FavoriteIcon.activeSelf);

        inventory.OnTap_Sort();
        game.Wait();
        // The sort controller found earlier is reused; a rarity-4 filter leaves Aria alone.
        sort.OnTap_Rarity(4);
        sort.OnTap_Confirm();
        game.Wait();
        Assert.Equal(new[] { "Aria" }, entries.Select(e => e.Card.Card.card_name));

        game.Stop();
        // Booting again on the same data shows that the favourite was stored for Aria only, not
        // for card 2.
        game = AtCardMenu(game.DataDir);
        Assert.True(User.GetUserCardForID(aria.id).IsFavorite);
        Assert.False(User.GetUserCardForID(2).IsFavorite);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheGadgetDetailsShowTheSpecificSkillPortraitAfterAGadgetWithoutOne()
    {
        GameBoot game = AtCardMenu();
        Do(game, "MainUI_CardMenuController.OnTap_Inventory");
        Do(game, "MainUI_CardMenuController.OnTap_TypeGadget");
        Object.FindObjectOfType<MainUI_InventoryController>().GadgetInventory.gadgetEntries[0].OnLongPress();
        game.Wait();
        DialogGadgetDetailController details = Dialogs.GadgetDetailController;
        Assert.Equal("Iron Sword", details.CardName.text);
        // The first gadget has no specific skill, so its portrait container stays hidden.
        Assert.False(details.SpecSkillCharacterContainer.activeSelf);
        details.Close();
        // Opening Steel Sword straight from master data reuses the same dialog, which must now
        // show its portrait.
        DialogManager.OpenDialog_GadgetDetails(new GadgetDataModel(WebModelData.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(2), 1), false, false);
        game.Wait();
        Assert.Equal("Steel Sword", details.CardName.text);
        Assert.True(details.SpecSkillCharacterContainer.activeSelf);
        Assert.True(details.SpecSkillCharacterImage.enabled);
        Assert.False(details.FavoriteToggle.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheCollectionCoversCardsNeverObtainedAndShowsOthersAtMaxLevelAlsoOnASecondVisit()
    {
        GameBoot game = AtCardMenu(migrate: true);
        // Two visits through Home and back must each show the same five entries with two covered,
        // so rebuilding the collection adds no duplicates.
        for (int visit = 0; visit < 2; visit++)
        {
            Do(game, "MainUI_CardMenuController.OnTap_Collection");
            List<MainUI_CardCollectionEntry> entries = Shown<MainUI_CardCollectionEntry>();
            Assert.Equal(5, entries.Count);
            Assert.Equal(2, entries.Count(e => e.Cache.activeSelf));
            Menus.ReplaceMenu(Menu.Home);
            game.Wait();
            Do(game, "MainUI_PortalController.Tap_Character");
        }
        Do(game, "MainUI_CardMenuController.OnTap_Collection");
        // An uncovered card opens its details at level 10 and luck 99.
        Shown<MainUI_CardCollectionEntry>().First(e => !e.Cache.activeSelf).OnLongPress();
        game.Wait();
        Assert.Equal("10", Dialogs.CardDetailController.Details.Level.text);
        Assert.Equal("99", Dialogs.CardDetailController.Details.Luck.ValueText.text);
        Dialogs.CardDetailController.Close();
        Object.FindObjectOfType<MainUI_CardCollectionController>().OnTap_Help();
        game.Wait();
        Assert.True(Dialogs.WebViewController.IsOpen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ABoxExtensionIsRefusedAtTheLimitAndWithoutOrbsAndOtherwiseSpendsTheOrbsOnTheServer()
    {
        GameBoot game = AtCardMenu();
        Menus.ReplaceMenu(Menu.CardBoxExtension);
        game.Wait();
        List<UICardBoxExtensionEntry> rows = Shown<UICardBoxExtensionEntry>();
        Assert.Equal(new[] { "Card box +10", "Card box +50" }, rows.Select(r => r.Model.MasterShop.description));

        // At a box maximum of 295 the +10 row is refused with the limit message before any orb
        // check.
        User.SetItemCount(MasterData_Item.Items.CardInventoryMax, 295);
        rows[0].OnTap_Entry();
        Assert.Equal(Localization.Get("Shop_CardBoxExtension_Dialog_AlreadyLimit"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();
        User.SetItemCount(MasterData_Item.Items.CardInventoryMax, 50);

        // At 50 the +50 row costs 200 orbs, more than the player holds, so a YES/NO dialog quoting
        // 200 appears and NO closes it.
        rows[1].OnTap_Entry();
        Assert.Equal(string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_NotEnoughOrb"), 200), Dialogs.YESNOController.Content.text);
        Dialogs.YESNOController.OnTap_NO();

        // The +10 row raises the box to 60; on the server item 5 now holds 60 and item 2, the
        // orbs, drops to 0.
        rows[0].OnTap_Entry();
        Dialogs.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(string.Format(Localization.Get("Shop_CardBoxExtension_Dialog_Result"), 60), Dialogs.OKController.Content.text);
        var items = game.Server.State.Users.Single().data.item;
        Assert.Equal(60, items.Find(i => i.id == 5).num);
        Assert.Equal(0, items.Find(i => i.id == 2).num);
        Dialogs.OKController.OnTap_OK();
        game.Wait();
        // After OK the maxCardBox label shows the new maximum.
        Assert.Equal("60", GameBoot.Live<UnityEngine.UI.Text>().First(t => t.name == "maxCardBox").text);

        // The gadget box, with the orbs spent.
        Menus.ReplaceMenu(Menu.GadgetBoxExtension);
        game.Wait();
        // With the orbs already spent, the first gadget-box row asks for 50 through the not-enough
        // dialog.
        Shown<UIGadgetBoxExtensionEntry>()[0].OnTap_Entry();
        Assert.Equal(string.Format(Localization.Get("Shop_GadgetBoxExtension_Dialog_NotEnoughOrb"), 50), Dialogs.YESNOController.Content.text);
        Assert.Empty(Host.Errors);
    }
}
