/*
 * Edits decks through the deck edition screen and checks each change on both the client's
 * UserInfos and the server's deck data. AtDeckEdition either makes a new player past the tutorial
 * or boots again on an existing data directory, then walks from home to deck edition. The Decks
 * and Picker properties find the live controllers on each access, because the menus change between
 * steps. The tests cover clearing and setting a main card across a restart, setting and clearing a
 * gadget, refusing an empty deck as the support deck, and matching the figures the deck shows with
 * the hero's figures in battle.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MainSceneTests;
using Menu = UIMenuDefinitions.Menu;

public class DeckTests
{
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static UserInfos User { get { return WebModelData.GetInstance.UserInfos; } }

    // A player past the tutorial, started again (a new one unless dataDir is given), in the deck edition opened from
    // the card menu.
    static GameBoot AtDeckEdition(string dataDir = null)
    {
        // A null dataDir makes a new player and saves the finished tutorial step before stopping,
        // so the boot below starts past the tutorial.
        if (dataDir == null)
        {
            GameBoot first = MainSceneTests.FirstStart();
            PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
            first.Stop();
            dataDir = first.DataDir;
        }
        GameBoot game = GameBoot.Boot(dataDir);
        game.Wait();
        Host.Tap();
        game.Wait();
        Do(game, "MainUI_PortalController.Tap_Character");
        Do(game, "MainUI_CardMenuController.OnTap_DeckEdit");
        Assert.Equal(Menu.DeckEdition, Menus.CurrentMenu.MenuType);
        return game;
    }

    static MainUI_DeckEditionController Decks { get { return Object.FindObjectOfType<MainUI_DeckEditionController>(); } }

    static MainUI_Deck_ObjectSelectionController Picker { get { return Object.FindObjectOfType<MainUI_Deck_ObjectSelectionController>(); } }

    static GameServer.Deck ServerDeck(GameBoot game, int deckID)
    {
        // Single throws unless there is exactly one user and exactly one deck with deckID.
        return game.Server.State.Users.Single().data.deck.Single(d => d.deck_id == deckID);
    }

    [Fact]
    public void TheDeckPagesShowEachCharacterAndAMainCardIsClearedAndSetAgainOnTheServerAcrossARestart()
    {
        GameBoot game = AtDeckEdition();
        // One page per deck, the empty ones the player's level allows included.
        Assert.Equal(2, Decks.DeckEntries.Count);
        MainUI_Deck_DeckEntry deck = Decks.DeckEntries[0];
        Assert.All(deck.Characters, c => Assert.True(c.IsMainCardSet));
        MainUI_Deck_CharacterEntry second = deck.Characters[1];
        // The second character's first sub slot is open and its second is locked.
        Assert.False(second.LockedSubSlots[0].activeSelf);
        Assert.True(second.LockedSubSlots[1].activeSelf);
        Assert.True(Decks.DeckSupportToggle.IsOn);
        Assert.NotNull(Object.FindObjectOfType<MainSceneUIHeader>().scene_title_img.sprite);

        // The second character's card cleared, then picked again through the confirmation.
        second.OnTap_MainCard();
        game.Wait();
        Assert.Equal(Menu.Deck_ObjectSelection, Menus.CurrentMenu.MenuType);
        // The remove entry clears the main card and returns to the deck screen. The server then
        // stores 0 as the user card id.
        Picker.CardInventory.RemoveEntry.OnTap();
        game.Wait();
        Assert.Equal(Menu.DeckEdition, Menus.CurrentMenu.MenuType);
        Assert.False(second.IsMainCardSet);
        Assert.Equal(0, ServerDeck(game, 1).characters[1].user_card_id);

        // With the main card cleared, this tap opens the card list. As checked below, the card
        // picked here becomes the main card.
        second.OnTap_SubCard(0);
        game.Wait();
        UICardEntry card2 = Picker.CardInventory.cardEntries.Single(e => e.Card.id == 2);
        // Card 2 is no longer in a deck, so it is not marked as in use.
        Assert.False(card2.Lock_InDeck.activeSelf);
        card2.OnTap();
        Picker.ObjectConfirmation.OnTap_Confirm();
        game.Wait();
        Assert.Equal(Menu.DeckEdition, Menus.CurrentMenu.MenuType);
        Assert.True(second.IsMainCardSet);
        Assert.Equal(2, ServerDeck(game, 1).characters[1].user_card_id);

        game.Stop();
        // A new boot on the same data directory must load card 2 from the server into the first
        // deck.
        game = AtDeckEdition(game.DataDir);
        Assert.Equal(2, User.deck[0].DeckCharacters[1].user_card_id);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AGadgetIsSetInAnOpenSlotAndClearedBothSavedOnTheServer()
    {
        GameBoot game = AtDeckEdition();
        MainUI_Deck_CharacterEntry first = Decks.DeckEntries[0].Characters[0];
        Assert.Equal("176", first.CardDetails.ATK.text); // 160 and Focus's 10%
        first.OnTap_SubCard(0);
        game.Wait();
        Assert.True(Picker.GadgetInventory.gameObject.activeSelf);
        // The player has exactly one gadget. Picking it and confirming puts it in the first sub
        // slot.
        Picker.GadgetInventory.gadgetEntries.Single().OnTap();
        Picker.ObjectConfirmation.OnTap_Confirm();
        game.Wait();
        Assert.Equal("Iron Sword", first.UserDeckCharacter.Gadgets.Single().Gadget.gadget_name);
        // The server stores the gadget's user id in the character's gadget list.
        Assert.Equal(new[] { 1 }, ServerDeck(game, 1).characters[0].gadget_id);
        Assert.Equal("209", first.CardDetails.ATK.text); // 160 and the sword's 30, and Focus's 10%

        first.OnTap_SubCard(0);
        game.Wait();
        // The equipped gadget is now marked as in the deck.
        Assert.True(Picker.GadgetInventory.gadgetEntries.Single().Lock_InDeck.activeSelf);
        Picker.GadgetInventory.RemoveEntry.OnTap();
        game.Wait();
        // The gadget list is left empty both here and on the server.
        Assert.Empty(first.UserDeckCharacter.gadget_id);
        Assert.Empty(ServerDeck(game, 1).characters[0].gadget_id);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnEmptyDeckIsRefusedAsSupportAndOnceItHasACardBecomesTheSupportDeck()
    {
        GameBoot game = AtDeckEdition();
        // Scrolling to the second page makes deck index 1 current, and the toggle reflects that it
        // is not the support deck.
        Decks.ScrollRectController.LaunchMoveProcess(1);
        Assert.Equal(1, User.CurrentDeckIndex);
        Assert.False(Decks.DeckSupportToggle.IsOn);
        // An empty deck is refused with a dialog and the toggle stays off.
        Decks.OnTap_SetAsSupportDeck(true);
        Assert.Equal(Localization.Get("Main_Deck_NotSetting"), DialogManager.GetInstance.OKController.Content.text);
        Assert.False(Decks.DeckSupportToggle.IsOn);
        DialogManager.GetInstance.OKController.OnTap_OK();

        // Putting card 1 in the second deck's first slot gives it a card, so it can become the
        // support deck.
        Decks.DeckEntries[1].Characters[0].OnTap_MainCard();
        game.Wait();
        Picker.CardInventory.cardEntries.Single(e => e.Card.id == 1).OnTap();
        Picker.ObjectConfirmation.OnTap_Confirm();
        game.Wait();
        Decks.OnTap_SetAsSupportDeck(true);
        game.Wait();
        Assert.True(Decks.DeckSupportToggle.IsOn);
        // The server stores the deck's id, 2, not its page index 1.
        Assert.Equal(2, game.Server.State.Users.Single().data.support);
        Assert.Equal(1, ServerDeck(game, 2).characters[0].user_card_id);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheBattlesHeroHasTheFiguresTheDeckShowsWithItsGadget()
    {
        GameBoot game = AtDeckEdition();
        MainUI_Deck_CharacterEntry first = Decks.DeckEntries[0].Characters[0];
        first.OnTap_SubCard(0);
        game.Wait();
        Picker.GadgetInventory.gadgetEntries.Single().OnTap();
        Picker.ObjectConfirmation.OnTap_Confirm();
        game.Wait();
        UIObjectDetails shown = first.CardDetails;
        // The four figures are read after the gadget is set, so they include the sword.
        string[] figures = { shown.HP.text, shown.SP.text, shown.ATK.text, shown.DEF.text };
        Assert.Equal("209", shown.ATK.text);

        // The quest's deck as its start builds it.
        Models.QuestModel quest = WebModelData.GetInstance.CurrentQuestModel;
        quest.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.Find((Models.MasterData_Quest x) => x.quest_id == 1);
        // Builds the battle deck from the player's current model, as a quest start does.
        quest.CurrentDeck = new Models.CurrentBattleDeck(Models.PlayerInfoModel.GenerateMyModel());
        WorldManager.LoadLevel("BattleScene", true);
        // Waits until the battle scene has loaded and the battle is under way.
        BattleTests.Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, 900);
        Scenes.BattleMain.EntityCharacteristicsController hero = PlayerManager.GetInstance.MyPlayer.Entity.CharacteristicsController;
        // The hero's figures, as text, must equal the ones the deck page showed, in the same
        // order.
        Assert.Equal(figures, new[] { hero.MaxHP, hero.MaxSP, hero.ATK, hero.DEF }.Select(x => x.ToString()));
    }
}
