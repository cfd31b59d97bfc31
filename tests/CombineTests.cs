/*
 * Drives the card and gadget combine menus and the evolution menu through their controllers,
 * starting from a player booted past the tutorial with extra cards, gadgets and stones added to
 * the server profile before the client loads it. ToCombine picks a base and opens the material
 * picker, PickStone and entry taps choose materials, and Combine confirms, waits for the result's
 * detail dialog and checks no errors were logged. Each test then compares the result on the
 * client's UserInfos with the server's Profile. The evolution tests use the same boot with a
 * caller-supplied action that fills the profile.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Models;
using UnityEngine;
using Xunit;
using static MainSceneTests;
using Menu = UIMenuDefinitions.Menu;

public class CombineTests
{
    /// <summary>
    /// Looked up on each use, so it always reads the instance of the current boot.
    /// </summary>
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static UserInfos User { get { return WebModelData.GetInstance.UserInfos; } }

    // A player past the tutorial with two more Aria cards, ten Cyra cards, a second gadget and three stones, at the card menu.
    static GameBoot AtCardMenu()
    {
        GameBoot first = LoginTests.LogInNewPlayer();
        Host.Tap();
        first.Wait();
        // Saved before the stop so the second boot on the same data directory starts past the
        // tutorial.
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        first.Stop();
        GameBoot game = GameBoot.Boot(first.DataDir);
        // The profile is edited before the first Wait so these additions are in place when the
        // client loads its data.
        Profile p = game.Server.State.Users[0].data;
        p.card.Add(new GameServer.Card { id = 10, card_id = 10010010 });
        p.card.Add(new GameServer.Card { id = 11, card_id = 10010010, level = 2 });
        // Enumerable.Range(20, 10) gives ids 20 to 29: ten cards of one kind, enough to fill the
        // ten material slots later.
        p.card.AddRange(Enumerable.Range(20, 10).Select(id => new GameServer.Card { id = id, card_id = 60010010 }));
        p.gadget.Add(new GameServer.Gadget { id = 2, gadget_id = 1 });
        // Stone 1 with a count of 3, so after using one, 2 remain, and after using two, 1 remains.
        p.stone.Add(new Stone { id = 1, num = 3 });
        game.Wait();
        Host.Tap();
        game.Wait();
        // Leaves the game on the card menu, where ToCombine starts.
        Do(game, "MainUI_PortalController.Tap_Character");
        return game;
    }

    static T Live<T>() where T : Component
    {
        // First throws if no live component of the type exists, which fails the test at once.
        return GameBoot.Live<T>().First();
    }

    // From the card menu to the combine menu with the base picked.
    static void ToCombine(GameBoot game, string type, int baseID)
    {
        Do(game, "MainUI_CardMenuController.OnTap_Combine");
        // type must be "Card" or "Gadget" to form the handler name OnTap_TypeCard or
        // OnTap_TypeGadget.
        Do(game, "MainUI_CardMenuController.OnTap_Type" + type);
        MainUI_Combine_BaseSelectionController bases = Live<MainUI_Combine_BaseSelectionController>();
        // Any type other than "Card" is looked up in the gadget inventory.
        if (type == "Card")
        {
            // First throws if no entry has baseID, so the base must exist in the seeded profile.
            bases.CardInventory.cardEntries.First(e => e.Card.id == baseID).OnTap();
        }
        else
        {
            bases.GadgetInventory.gadgetEntries.First(e => e.Gadget.id == baseID).OnTap();
        }
        game.Wait();
        // Tapping a base must move straight to the combine menu before the materials are opened.
        Assert.Equal(Menu.Combine_Combine, Menus.CurrentMenu.MenuType);
        Do(game, "MainUI_CombineController.OnTap_Materials");
    }

    static void PickStone(int num)
    {
        // Sets the count on the first active stone entry, which is stone 1 in these tests.
        Live<MainUI_Combine_StoneMaterialMenu>().OnTapped_StoneCount(GameBoot.Live<UIStoneEntry>().First(s => s.gameObject.activeInHierarchy), num);
    }

    static void Combine(GameBoot game)
    {
        // Confirming the picks must return to the combine menu before the combine button is
        // pressed.
        Do(game, "MainUI_Combine_MaterialSelectionController.OnTap_Confirm");
        Assert.Equal(Menu.Combine_Combine, Menus.CurrentMenu.MenuType);
        // Cleared here so the later empty check counts only errors raised by the combine itself.
        Host.Errors.Clear();
        Do(game, "MainUI_CombineController.OnTap_Combine");
        // The result is shown in the card or the gadget detail dialog, so either one opening ends
        // the wait.
        BattleTests.Until(() => DialogManager.GetInstance.CardDetailController.IsOpen || DialogManager.GetInstance.GadgetDetailController.IsOpen, 900);
        game.Wait();
        Assert.Empty(Host.Errors);
        Assert.Equal(Menu.Combine_Combine, Menus.CurrentMenu.MenuType);
    }

    [Fact]
    public void ACardCombinesWithTwoCardsAndAStoneTheBaseLockedAndTheCountKeptToTen()
    {
        GameBoot game = AtCardMenu();
        UserCard baseCard = User.card.First(c => c.id == 1);
        ToCombine(game, "Card", baseCard.id);
        MainUI_Combine_MaterialSelectionController picker = Live<MainUI_Combine_MaterialSelectionController>();
        List<UICardEntry> entries = picker.CardMenu.CardInventory.cardEntries;
        // The base is marked as locked in the material list.
        Assert.True(entries.First(e => e.Card == baseCard).Lock_Base.activeSelf);
        PickStone(1);
        UICardEntry first = entries.First(e => e.Card.id == 10);
        // The first pick shows the number 1 on its entry.
        first.OnTap();
        Assert.Equal("1", first.SelectNumberText.text);
        first.OnTap(); // unpicked, its number hides with its mark
        Assert.False(first.SelectNumberText.gameObject.activeInHierarchy);
        first.OnTap();
        entries.First(e => e.Card.id == 11).OnTap();
        // One stone entry and cards 10 and 11 make three picks.
        Assert.Equal("3 / 10", picker.SelectedEntriesCount.text);
        // The price shown here is the amount the coin count must drop by after the combine.
        Assert.Equal("300", picker.PriceText.text);
        Assert.Equal("800", picker.ReceiveExpText.text); // 100 + 200 + a stone's 500
        int coins = User.GetInGameCurrency();
        Combine(game);
        UserCard combined = User.GetUserCardForID(baseCard.id);
        Assert.Equal(4, combined.level); // 800 exp: 100 + 200 + 300 to level 4, 200 left
        Assert.Equal(200, combined.exp);
        Assert.Equal(2, combined.luck);
        // The client's coin count must fall by the 300 shown as the price.
        Assert.Equal(coins - 300, User.GetInGameCurrency());
        // The material card is removed on the client as well as on the server.
        Assert.Null(User.GetUserCardForID(10));
        // One of the three stones was used.
        Assert.Equal(2, User.GetStoneCount(1));
        Profile p = game.Server.State.Users[0].data;
        Assert.Equal(4, p.card.Find(c => c.id == baseCard.id).level);
        Assert.DoesNotContain(p.card, c => c.id == 10 || c.id == 11);
        // Item 1 on the server holds the same coins the client reads as in-game currency.
        Assert.Equal(coins - 300, p.item.Find(i => i.id == 1).num);
        Assert.True(DialogManager.GetInstance.CardDetailController.IsOpen);

        // Ten picked: a stone is refused as a card would be.
        Do(game, "MainUI_CombineController.OnTap_Materials");
        // Cards 10 and 11 are gone, so the active entries other than the base are the ten cards
        // with ids 20 to 29, which fill all ten slots.
        foreach (UICardEntry entry in entries.Where(e => e.gameObject.activeSelf && e.Card != combined).Take(10))
        {
            entry.OnTap();
        }
        // With ten picks already made, the stone is refused and the count stays at ten.
        PickStone(1);
        Assert.Equal("10 / 10", picker.SelectedEntriesCount.text);
    }

    // A rarity filter hides the base before the picked card: the card keeps its icon and mark, the stones their count
    // when the picker opens again, and each is used once.
    [Fact]
    public void PicksStayOnceThroughAFilterAndAReopenedPicker()
    {
        GameBoot game = AtCardMenu();
        ToCombine(game, "Card", 1);
        MainUI_Combine_MaterialSelectionController picker = Live<MainUI_Combine_MaterialSelectionController>();
        CardInventory cards = picker.CardMenu.CardInventory;
        // Card 11 is the only card picked, and two stones are added.
        cards.cardEntries.First(e => e.Card.id == 11).OnTap();
        PickStone(2);
        picker.CardMenu.OnTap_Sort();
        game.Wait();
        // Rarity 3 is the filter choice that, per the comment above, hides the base before the
        // picked card.
        Object.FindObjectOfType<MainUI_CardSortController>().OnTap_Rarity(3);
        Do(game, "MainUI_CardSortController.OnTap_Confirm");
        Do(game, "MainUI_Combine_MaterialSelectionController.OnTap_Confirm");
        Do(game, "MainUI_CombineController.OnTap_Materials");
        // Single shows the picked card is listed once, not twice, after the filter and reopen.
        UICardEntry picked = cards.cardEntries.Single(e => e.Card.id == 11);
        // The picker keeps the same entry object as its selection, not a copy made when the list
        // is rebuilt.
        Assert.Same(picked, picker.SelectedCards.Single());
        Assert.True(picked.SelectedIcon.gameObject.activeSelf);
        Assert.Equal(2, picker.SelectedStones.Single().SelectedCount);
        // One card and one stone entry with a count of 2 read "2 / 10", so the stone entry counts
        // once whatever its count.
        Assert.Equal("2 / 10", picker.SelectedEntriesCount.text);
        Combine(game);
        UserCard combined = User.GetUserCardForID(1);
        Assert.Equal(5, combined.level); // 200 + two stones' 1000: 100 + 200 + 300 + 400 to level 5, 200 left
        Assert.Equal(200, combined.exp);
        // Two of the three stones were used.
        Assert.Equal(1, game.Server.State.Users[0].data.stone.Single().num);
    }

    [Fact]
    public void AGadgetCombinesWithAGadgetAndAStone()
    {
        GameBoot game = AtCardMenu();
        ToCombine(game, "Gadget", 1);
        // Gadget 2 is the extra gadget added at boot, used here as material for gadget 1.
        Live<MainUI_Combine_MaterialSelectionController>().CardMenu.GadgetInventory.gadgetEntries.First(e => e.Gadget.id == 2).OnTap();
        PickStone(1);
        Combine(game);
        UserGadget combined = User.GetUserGadgetForID(1);
        Assert.Equal(3, combined.level); // 100 + 500 exp: 200 + 400 to level 3
        Assert.Null(User.GetUserGadgetForID(2));
        // The server's copy of the base gadget has the same new level as the client's.
        Assert.Equal(3, game.Server.State.Users[0].data.gadget.Find(g => g.id == 1).level);
        Assert.True(DialogManager.GetInstance.GadgetDetailController.IsOpen);
    }
}

public class EvolutionTests
{
    /// <summary>
    /// Looked up on each use, so it always reads the instance of the current boot.
    /// </summary>
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static void PickBase(GameBoot game, int id)
    {
        // Picks the base by its user card id from the evolution base list, and expects the
        // evolution menu to follow.
        GameBoot.Live<MainUI_Evolution_BaseSelectionController>().First().CardInventory.cardEntries.First(e => e.Card.id == id).OnTap();
        game.Wait();
        Assert.Equal(Menu.Evolution, Menus.CurrentMenu.MenuType);
    }

    // A player past the tutorial, given more on the server, at the character menu.
    static GameBoot AtCharacterMenu(System.Action<Profile> give)
    {
        GameBoot first = LoginTests.LogInNewPlayer();
        Host.Tap();
        first.Wait();
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        first.Stop();
        GameBoot game = GameBoot.Boot(first.DataDir);
        // give runs on the server profile before the first Wait, so the client loads its
        // additions.
        give(game.Server.State.Users[0].data);
        game.Wait();
        Host.Tap();
        game.Wait();
        Do(game, "MainUI_PortalController.Tap_Character");
        return game;
    }

    // Aria's evolution takes another Aria card and two Fire stones; Bram's another Bram card (his only other one is in
    // the deck) and two Water stones.
    [Fact]
    public void ACardAtMaxLevelEvolvesWithItsMaterialsAndOneBelowOrWithoutThemIsRefused()
    {
        GameBoot game = AtCharacterMenu(p =>
        {
            // Cards 10 and 12 are at level 10 and card 11 at level 9, which is enough to tell a
            // max-level base from one just below it.
            p.card.Add(new GameServer.Card { id = 10, card_id = 10010010, level = 10 });
            p.card.Add(new GameServer.Card { id = 11, card_id = 10010010, level = 9 });
            p.card.Add(new GameServer.Card { id = 12, card_id = 30010010, level = 10 });
            p.stone.Add(new Stone { id = 1, num = 2 });
        });
        Profile p = game.Server.State.Users[0].data;
        Do(game, "MainUI_CardMenuController.OnTap_Evolution");
        Do(game, "MainUI_CardMenuController.OnTap_TypeCard");

        // Card 11 is one level short: the notice is shown and the evolve button is off.
        PickBase(game, 11);
        MainUI_EvolutionController evolution = GameBoot.Live<MainUI_EvolutionController>().First();
        Assert.True(evolution.LevelNotEnoughContainer.activeSelf);
        Assert.False(evolution.EvolveButton.interactable);
        Menus.Back();
        game.Wait();

        // Card 12 is at max level, but no second Bram card is free and stone 1 is not a Water
        // stone, so both material slots stay masked.
        PickBase(game, 12);
        MainUI_EvolutionEntry entry = GameBoot.Live<MainUI_EvolutionEntry>().First();
        Assert.False(evolution.LevelNotEnoughContainer.activeSelf);
        Assert.Empty(entry.SelectedUserCards);
        Assert.True(entry.MaterialEntries[0].Mask.activeSelf);
        Assert.True(entry.MaterialEntries[1].Mask.activeSelf);
        Assert.False(evolution.EvolveButton.interactable);
        // A tap while the button is off must not open the confirmation.
        Do(game, "MainUI_EvolutionController.OnTap_Evolution");
        Assert.False(DialogManager.GetInstance.YESNOController.IsOpen);
        Menus.Back();
        game.Wait();

        // For card 10, card 11 is picked as its material and the second slot is filled by the two
        // stones.
        PickBase(game, 10);
        Assert.Equal(11, entry.SelectedUserCards.Single().id);
        Assert.False(entry.MaterialEntries[1].Mask.activeSelf);
        // The details show level 1, the level the evolved card has after evolving.
        Assert.Equal("1", entry.CardDetails.Level.text);
        Assert.Equal("1300", entry.CardDetails.HP.text);
        Assert.True(evolution.EvolveButton.interactable);
        Do(game, "MainUI_EvolutionController.OnTap_Evolution");
        // Answers the confirmation, which starts the evolution.
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        BattleTests.Until(() => DialogManager.GetInstance.CardDetailController.IsOpen, 900);
        game.Wait();
        Models.UserCard evolved = WebModelData.GetInstance.UserInfos.GetUserCardForID(10);
        // The card keeps its user id 10 and changes to the evolved kind, starting again at level
        // 1.
        Assert.Equal(10010020, evolved.card_id);
        Assert.Equal(1, evolved.level);
        Assert.Null(WebModelData.GetInstance.UserInfos.GetUserCardForID(11));
        // Both stones were used: 2 to 0.
        Assert.Equal(0, WebModelData.GetInstance.UserInfos.GetStoneCount(1));
        Assert.Equal(10010020, p.card.Find(c => c.id == 10).card_id);
        Assert.DoesNotContain(p.card, c => c.id == 11);
        Assert.Equal(0, p.stone.Single().num);
        Assert.True(DialogManager.GetInstance.CardDetailController.IsOpen);
        Assert.Equal(Menu.Evolution, Menus.CurrentMenu.MenuType);
        DialogManager.GetInstance.CardDetailController.Close();
        // Closing the detail dialog returns to the base list.
        BattleTests.Until(() => Menus.CurrentMenu.MenuType == Menu.Evolution_BaseSelection, 900);
        game.Wait();
        Assert.Equal(Menu.Evolution_BaseSelection, Menus.CurrentMenu.MenuType);
    }

    // The Oak Bow has no evolution: the menu lists none, and its tile's details mark it favourite.
    [Fact]
    public void AGadgetWithoutAnEvolutionListsNoneAndTurnsFavouriteFromItsDetails()
    {
        // gadget_id 3 is the Oak Bow, which the comment above says has no evolution.
        GameBoot game = AtCharacterMenu(p => p.gadget.Add(new GameServer.Gadget { id = 2, gadget_id = 3 }));
        Do(game, "MainUI_CardMenuController.OnTap_Evolution");
        Do(game, "MainUI_CardMenuController.OnTap_TypeGadget");
        GameBoot.Live<MainUI_Evolution_BaseSelectionController>().First().GadgetInventory.gadgetEntries.First(e => e.Gadget.id == 2).OnTap();
        game.Wait();
        MainUI_EvolutionController evolution = GameBoot.Live<MainUI_EvolutionController>().First();
        // Without an evolution, no evolution entry is active.
        Assert.DoesNotContain(GameBoot.Live<MainUI_EvolutionEntry>(), e => e.gameObject.activeSelf);
        // A long press on the base's tile opens its gadget details, where the favourite toggle is
        // set.
        evolution.CardDetails.Entry.GadgetEntry.OnLongPress();
        game.Wait();
        DialogManager.GetInstance.GadgetDetailController.OnToggle(true);
        Assert.True(WebModelData.GetInstance.UserInfos.GetUserGadgetForID(2).IsFavorite);
        Assert.Empty(Host.Errors);
    }
}
