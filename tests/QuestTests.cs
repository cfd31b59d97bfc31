/*
 * Drives the main scene's quest menus end to end against the in-process server. ToDeckSelection
 * walks a new player from Home through the category, area, chapter, quest, confirmation and
 * support menus and returns the running game at the deck selection. Two tests start from there to
 * check the launch refusals, the stamina cost and the back path. A third starts past the tutorial,
 * records a won quest, and follows the story list and the event areas. Taps that open a menu are
 * followed by game.Wait before the next controller is looked up, because each one is found live in
 * the scene.
 */
using System.Linq;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class QuestTests
{
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static QuestModel Quest { get { return WebModelData.GetInstance.CurrentQuestModel; } }

    /// <summary>
    /// Picks the first live component of type T that is active in the hierarchy and whose direct
    /// parent is named EntryHolder, so hidden entries and ones outside a list are skipped; like
    /// First, it throws if nothing matches.
    /// </summary>
    static T Shown<T>() where T : Component
    {
        return GameBoot.Live<T>().First(c => c.gameObject.activeInHierarchy && c.transform.parent.name == "EntryHolder");
    }

    // A new player (tutorial not done, so the prologue area shows) with another player on the server to lend a card,
    // from Home through the quest category, area, chapter, quest, confirmation and support menus to the deck selection.
    static GameBoot ToDeckSelection()
    {
        GameBoot game = MainSceneTests.FirstStart();
        // This second server user is the only support entry, so the Single check on the support
        // list holds.
        game.Server.State.CreateUser("Ally", "ally", "");
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Quest();
        game.Wait();
        Object.FindObjectOfType<MainUI_QuestCategoryController>().OnTap_MainQuest();
        game.Wait();
        Assert.Equal("Prologue", Shown<UIAreaEntry>().AreaName.text);
        Shown<UIAreaEntry>().OnTap_Entry();
        game.Wait();
        Assert.Equal(1, Quest.SelectedArea.area_id);
        UIChapterEntry chapter = Shown<UIChapterEntry>();
        Assert.Equal("The Call", chapter.ChapterName.text);
        Assert.True(chapter.NewIconObject.activeSelf);
        chapter.OnTap_Entry();
        game.Wait();
        Assert.Equal(Menu.QuestSelection, Menus.CurrentMenu.MenuType);
        MainUI_QuestSelectionController quests = Object.FindObjectOfType<MainUI_QuestSelectionController>();
        Assert.Equal(new[] { "First Steps" }, quests.CurrentQuests.Select(q => q.QuestName.text));
        quests.CurrentQuests[0].OnTap_Entry();
        game.Wait();
        MainUI_QuestConfirmationController confirmation = Object.FindObjectOfType<MainUI_QuestConfirmationController>();
        // For First Steps only the solo button is shown, so the online path is never offered here.
        Assert.True(confirmation.SoloButton.gameObject.activeSelf);
        Assert.False(confirmation.OnlineButton.gameObject.activeSelf);
        confirmation.OnTap_Solo();
        game.Wait();
        MainUI_SupportSelectionController supports = Object.FindObjectOfType<MainUI_SupportSelectionController>();
        Assert.Equal("Ally", supports.Supports.Single().UserName.text);
        supports.Supports[0].OnTap_Entry();
        game.Wait();
        Assert.Equal(Menu.DeckSelection, Menus.CurrentMenu.MenuType);
        // Tapping a support stores that player as the quest's only selected support, and the deck
        // selection then shows its support container.
        Assert.Equal("Ally", Quest.SelectedSupports.Single().nickname);
        Assert.True(Object.FindObjectOfType<MainUI_DeckSelectionController>().SupportContainer.activeSelf);
        return game;
    }

    [Fact]
    public void APlayerPicksAreaChapterQuestSupportAndDeckAndTheSoloBattleLoadsButAnInvalidDeckOrAClosedQuestIsRefused()
    {
        GameBoot game = ToDeckSelection();
        MainUI_DeckSelectionController decks = Object.FindObjectOfType<MainUI_DeckSelectionController>();
        UserDeck_Character leader = WebModelData.GetInstance.UserInfos.CurrentDeck.characters[0];
        int card = leader.user_card_id;
        // Clearing the leader's card id fails the deck check, and a nonzero closed_at fails the
        // quest check. Each refusal opens its OK dialog, which is closed and the value restored so
        // the next launch is judged only on the next condition.
        leader.user_card_id = 0;
        decks.OnTap_LaunchQuest();
        Assert.Equal(Localization.Get("ERROR_MSG_DECK_CHECK_FAILED"), DialogManager.GetInstance.OKController.Content.text);
        DialogManager.GetInstance.OKController.Close();
        leader.user_card_id = card;
        Quest.SelectedQuest.closed_at = 1;
        decks.OnTap_LaunchQuest();
        Assert.Equal(Localization.Get("ERROR_MSG_QUEST_CHECK_FAILED"), DialogManager.GetInstance.OKController.Content.text);
        DialogManager.GetInstance.OKController.Close();
        Quest.SelectedQuest.closed_at = 0;

        decks.OnTap_LaunchQuest();
        game.Wait();
        // The battle scene loads over several frames, so frames are pumped with a 1 ms sleep for
        // at most 900 rounds until a BattlePhaseManager exists and reports IsInBattle; if the loop
        // runs out, the scene name check below fails.
        for (int i = 0; i < 900 && !(BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle); i++)
        {
            System.Threading.Thread.Sleep(1);
            Host.Frame();
        }
        Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Quest.SelectedQuest.quest_id);
        Assert.Equal(3, Quest.CurrentDeck.Characters.Count);
        Assert.NotEmpty(Quest.Data.EnemyDrops);
        // The quest costs 6 stamina: the server's 45 drops to 39, and the client's own count shows
        // the same 39.
        Assert.Equal(45 - 6, game.Server.State.Users[0].data.stamina);
        Assert.Equal(39, WebModelData.GetInstance.UserInfos.stamina);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TooLittleStaminaOpensTheStaminaDialogAndStartsNothingAndBackReturnsToTheSupports()
    {
        GameBoot game = ToDeckSelection();
        // 5 is below the 6 the first quest takes, so the launch stops at the stamina dialog; the
        // server keeps 45 and the scene stays MainScene.
        WebModelData.GetInstance.UserInfos.SetStamina(5);
        Object.FindObjectOfType<MainUI_DeckSelectionController>().OnTap_LaunchQuest();
        game.Wait();
        Assert.True(DialogManager.GetInstance.StaminaController.IsOpen);
        Assert.Equal(45, game.Server.State.Users[0].data.stamina);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // The back button leaves the deck selection for the support list it was opened over.
        DialogManager.GetInstance.StaminaController.Close();
        MainSceneTests.Do(game, "UIBackButtonController.OnTap_Back");
        Assert.Equal(Menu.SupportSelection, Menus.CurrentMenu.MenuType);
    }

    // Past the tutorial the prologue is hidden; with the first quest won the next area and its story open.
    [Fact]
    public void TheStoryListOpensFromAChapterMarksAStoryReadAndBackClosesItAndEventAreasGoToTheEventTop()
    {
        GameBoot game = MainSceneTests.NextStart(MainSceneTests.FirstStart());
        WebModelData.GetInstance.UserInfos.AddQuestCompletedCount(1, true);
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Quest();
        game.Wait();
        Object.FindObjectOfType<MainUI_QuestCategoryController>().OnTap_MainQuest();
        game.Wait();
        // This uses the same filter as Shown but over all entries, so the list must hold The Green
        // Road alone, with no prologue beside it.
        Assert.Equal(new[] { "The Green Road" }, GameBoot.Live<UIAreaEntry>().Where(e => e.gameObject.activeInHierarchy && e.transform.parent.name == "EntryHolder").Select(e => e.AreaName.text));
        Shown<UIAreaEntry>().OnTap_Entry();
        game.Wait();
        Object.FindObjectOfType<MainUI_ChapterSelectionController>().OnTap_Story();
        game.Wait();
        Assert.Equal(Menu.ADVSelection, Menus.CurrentMenu.MenuType);
        UIADVEntry story = Shown<UIADVEntry>();
        Assert.Equal("Road Stories", story.ADVName.text);
        // A disabled empty text means the story list has entries.
        Assert.False(Object.FindObjectOfType<MainUI_ADVSelectionController>()._empty_text.enabled);
        story.OnTap_Entry();
        // Tapping a story marks it read in PlayerPrefs at once, with no wait needed.
        Assert.True(PlayerPrefsHelper.IsADVRead(story.Model));
        // Back closes the story list opened over the chapters.
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.Equal(Menu.ChapterSelection, Menus.CurrentMenu.MenuType);

        // The portal is still found from the chapter menu, so the event path starts over at the
        // category menu.
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Quest();
        game.Wait();
        Object.FindObjectOfType<MainUI_QuestCategoryController>().OnTap_EventQuest();
        game.Wait();
        Shown<UIAreaEntry>().OnTap_Entry();
        game.Wait();
        // The first event area selects event 1001 and chapter 3 and goes to EventTopScene rather
        // than to a chapter list.
        Assert.Equal(1001, EventManager.GetInstance.NowSelectEventID);
        Assert.Equal(3, Quest.SelectedChapter.chapter_id);
        Assert.Equal(Menu.EventTopScene, Menus.CurrentMenu.MenuType);
        Assert.Empty(Host.Errors);
    }
}
