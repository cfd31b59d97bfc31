using Xunit;
using UnityEngine;

public class TutorialTests
{
    static TutorialUIController UI { get { return TutorialUIController.GetInstance; } }

    static void TapNext()
    {
        Host.Tap();
        Host.Frames(3);
    }

    [Fact]
    public void TheIntroAsksAgainAfterNoAndYesFinishesItsStepOnTheServer()
    {
        // A new player: the intro starts once the login bonus screens are closed.
        GameBoot game = MainSceneTests.FirstStart();
        DialogManager.GetInstance.LoginBonusDialog.OnTap_Button();
        DialogManager.GetInstance.LoginBonusDialog.OnTap_Button();
        game.Wait();
        Assert.Equal(Localization.Get("tutorial_intro_001"), UI.ContentText.text);
        TapNext();
        Assert.Equal(Localization.Get("tutorial_intro_002"), UI.ContentText.text);
        Assert.Equal(Localization.Get("tutorial_intro_002_answerNO"), UI.NOText.text);
        UI.OnTap_NO();
        Host.Frames(10);
        Assert.Equal(Localization.Get("tutorial_intro_002_01"), UI.ContentText.text);
        Assert.Equal(Localization.Get("tutorial_intro_002_answerYES"), UI.YESText.text);
        UI.OnTap_YES();
        foreach (string key in new[] { "tutorial_intro_002_02", "tutorial_intro_003", "tutorial_intro_004", "tutorial_intro_005" })
        {
            Host.Frames(2);
            Assert.Equal(Localization.Get(key), UI.ContentText.text);
            TapNext();
        }
        game.Wait();
        Assert.Equal(TutorialManager.TutorialSteps.QuestSelection, TutorialManager.GetInstance.CurrentStep);
        Assert.Equal(1, game.Server.State.Users[0].data.tutorial);
    }
}
