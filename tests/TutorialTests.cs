using System.IO;
using System.Linq;
using Xunit;
using UnityEngine;
using Steps = TutorialManager.TutorialSteps;

public class TutorialTests
{
    static TutorialUIController UI { get { return TutorialUIController.GetInstance; } }

    static DialogManager Dialogs { get { return DialogManager.GetInstance; } }

    static void TapNext()
    {
        Host.Tap();
        Host.Frames(3);
    }

    // Taps the screen (the highlighted object takes it) and waits for what it opens.
    static void Tap(GameBoot game, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            game.Run("tap");
            game.Wait();
        }
    }

    static GameServer.Profile ServerUser(GameBoot game)
    {
        return game.Server.State.Users[0].data;
    }

    // A new player whose step the server keeps at step (the device at device), started again up to MainScene (login syncs the step).
    static GameBoot StartAt(Steps step, Steps device = Steps.Intro)
    {
        GameBoot first = LoginTests.LogInNewPlayer();
        ServerUser(first).tutorial = (int)step;
        PlayerPrefsHelper.SetTutorialStep((int)device);
        first.Server.State.Save(Path.Combine(first.DataDir, "server.json"));
        first.Stop();
        GameBoot game = GameBoot.Boot(first.DataDir);
        game.Wait();
        Tap(game);
        return game;
    }

    [Fact]
    public void TheIntroAsksAgainAfterNoAndYesFinishesItsStepOnTheServer()
    {
        // A new player: no login bonus before the tutorial, the intro starts at once.
        GameBoot game = MainSceneTests.FirstStart();
        Assert.False(Dialogs.LoginBonusDialog.IsOpen);
        Assert.Equal(Localization.Get("tutorial_intro_001"), UI.ContentText.text);
        TapNext();
        BattleTests.Until(() => UI.ContentText.text == Localization.Get("tutorial_intro_002"), 900);
        Assert.Equal(Localization.Get("tutorial_intro_002"), UI.ContentText.text);
        Assert.Equal(Localization.Get("tutorial_intro_002_answerNO"), UI.NOText.text);
        UI.OnTap_NO();
        BattleTests.Until(() => UI.ContentText.text == Localization.Get("tutorial_intro_002_01"), 900);
        Assert.Equal(Localization.Get("tutorial_intro_002_01"), UI.ContentText.text);
        Assert.Equal(Localization.Get("tutorial_intro_002_answerYES"), UI.YESText.text);
        UI.OnTap_YES();
        foreach (string key in new[] { "tutorial_intro_002_02", "tutorial_intro_003", "tutorial_intro_004", "tutorial_intro_005" })
        {
            BattleTests.Until(() => UI.ContentText.text == Localization.Get(key), 900);
            Assert.Equal(Localization.Get(key), UI.ContentText.text);
            TapNext();
        }
        game.Wait();
        Assert.Equal(Steps.QuestSelection, TutorialManager.GetInstance.CurrentStep);
        Assert.Equal(1, ServerUser(game).tutorial);
    }

    // Jobs b and d, and the rules while the tutorial runs: back ignored, no details on long press, the battle kept in
    // Manual input.
    [Fact]
    public void TheQuestStepTapsIntoTheFirstBattleWhoseResultLaunchesTheDeckEditThatAttachesAFreeGadget()
    {
        GameBoot game = StartAt(Steps.QuestSelection);
        PlayerPrefsHelper.SetBattleInputMode(3);
        Assert.Equal(Localization.Get("tutorial_quest_001"), UI.ContentText.text);
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.False(Dialogs.YESNOController.IsOpen);
        int second = WebModelData.GetInstance.UserInfos.card.Find(c => c.card_id != 10010020).id;
        Assert.Equal(second, ServerUser(game).deck[0].characters[1].user_card_id);
        // The dialog, Quest, the main quest, the first quest, solo, the first support, three explanations.
        Tap(game, 6);
        Assert.Equal(UIMenuDefinitions.Menu.DeckSelection, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        GameBoot.Live<UICardEntry>()[0].OnLongPress();
        Assert.False(Dialogs.CardDetailController.IsOpen);
        Tap(game, 3);
        Assert.Equal(Localization.Get("tutorial_quest_009"), UI.ContentText.text);
        Tap(game);
        Assert.True(BattlePhaseManager.HasInstance());
        Assert.Equal(BattleGameManager.PlayerInputTypes.Manual, BattleGameManager.GetInstance.CurrentInputType);
        Assert.Equal(2, ServerUser(game).tutorial);

        // Won at once (the editor's Force WIN); the result's screens are passed, its end launches the next step.
        Object.FindObjectOfType<EndGameWatcher>().setWin();
        game.Wait();
        for (int i = 0; i < 20 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainScene"; i++)
        {
            GameBoot.Live<RankUpController>().ForEach(r => r.OnTap_OK());
            GameBoot.Live<BattleResultSceneController>().ForEach(r => r.OnTap_Next());
            TapNext();
            game.Wait();
        }
        Assert.Equal(3, ServerUser(game).tutorial);
        Assert.Equal(Localization.Get("tutorial_deckedit_001"), UI.ContentText.text);
        // Characters, deck edit, the first sub card slot, the free gadget, confirm, the two closing dialogs.
        Tap(game, 3);
        Assert.Equal(Localization.Get("tutorial_deckedit_002"), UI.ContentText.text);
        Tap(game, 4);
        Assert.Equal(new[] { 1 }, ServerUser(game).deck[0].characters[0].gadget_id);
        Assert.Equal(4, ServerUser(game).tutorial);
        Assert.Equal(Localization.Get("tutorial_gacha_001"), UI.ContentText.text);
        Assert.Empty(Host.Errors);
    }

    // A start after leaving the first battle unwon keeps its step, so the first quest stays to be won.
    [Fact]
    public void AStartAfterTheFirstBattleLeftUnwonKeepsItsStep()
    {
        GameBoot game = StartAt(Steps.PostOpenStep);
        Assert.Equal(Steps.PostOpenStep, TutorialManager.GetInstance.CurrentStep);
        Assert.Equal(2, ServerUser(game).tutorial);
    }

    // The gacha's step is kept only on the device (SubTutorial_Gacha.SubTutorial_SetClear): the next start sends it to the server.
    [Fact]
    public void AStartSendsTheServerTheStepKeptOnlyOnTheDevice()
    {
        GameBoot game = StartAt(Steps.GACHA, Steps.Outro);
        Assert.Equal(Localization.Get("tutorial_outro_001"), UI.ContentText.text);
        Assert.Equal(5, ServerUser(game).tutorial);
    }

    // Jobs c, e and f: resumed at the gacha step, through the name change to the end, then a start past the tutorial.
    [Fact]
    public void TheGachaDrawPutsTheCardInTheDeckTheOutroWantsANameAndTheLastStepGivesTheLoginBonus()
    {
        GameBoot game = StartAt(Steps.GACHA);
        Assert.Equal(Localization.Get("tutorial_gacha_001"), UI.ContentText.text);
        Tap(game, 3);
        MainUI_GachaController gacha = Object.FindObjectOfType<MainUI_GachaController>();
        for (int i = 0; i < 20 && (gacha.IsExecutingGacha || Dialogs.CardDetailController.IsOpen); i++)
        {
            Dialogs.CardDetailController.Close();
            Tap(game);
        }
        Assert.Equal(Localization.Get("tutorial_gacha_003"), UI.ContentText.text);
        Assert.Equal(WebModelData.GetInstance.UserInfos.card.Max(c => c.id), ServerUser(game).deck[0].characters[1].user_card_id);
        Assert.Equal(Steps.Outro, TutorialManager.GetInstance.CurrentStep);

        Tap(game, 4);
        MainUI_UserNameChangeController names = Object.FindObjectOfType<MainUI_UserNameChangeController>();
        names.OnTap_OK();
        Assert.Equal(Localization.Get("ERROR_MSG_USERNAME_EMPTY"), Dialogs.OKController.Content.text);
        Dialogs.OKController.OnTap_OK();
        game.Run("text MainUI_UserNameChangeController.NameText Alice");
        names.OnTap_OK();
        game.Wait();
        Assert.Equal("Alice", ServerUser(game).nickname);
        Assert.Equal(Localization.Get("tutorial_outro_004"), UI.ContentText.text);
        TapNext();
        BattleTests.Until(() => UI.ContentText.text == Localization.Get("tutorial_outro_005"), 900);
        UI.OnTap_YES();
        BattleTests.Until(() => UI.ContentText.text == Localization.Get("tutorial_outro_005_01"), 900);
        Tap(game, 4);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(7, ServerUser(game).tutorial);
        Assert.True(Dialogs.LoginBonusDialog.IsOpen);
        Assert.Single(game.Server.State.Users[0].present);

        game.Stop();
        game = GameBoot.Boot(game.DataDir);
        game.Wait();
        Tap(game);
        Assert.Equal(string.Empty, UI.ContentText.text);
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.Equal(Localization.Get("Dialog_Game_Exit"), Dialogs.YESNOController.Content.text);
        Assert.Empty(Host.Errors);
    }
}
