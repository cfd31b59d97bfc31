using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleResultTests
{
    static void Until(System.Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            System.Threading.Thread.Sleep(1);
            Host.Frame();
        }
    }

    [Fact]
    public void ALostQuestComesBackThroughRefreshAPISceneToMainSceneLoggedInAgain()
    {
        BattleTests.StartQuest(1);
        foreach (var hero in PlayerManager.GetInstance.MyDeck.Players)
            hero.Entity.CharacteristicsController.CurrHP = 1;
        Until(() => SceneManager.GetActiveScene().name == "RefreshAPIScene", 1800);
        WebModelData.GetInstance.UserInfos.nickname = null;
        Until(() => SceneManager.GetActiveScene().name == "MainScene" && WorldManager.GetInstance.IsReady, 1800);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.False(string.IsNullOrEmpty(WebModelData.GetInstance.UserInfos.nickname));
    }
}
