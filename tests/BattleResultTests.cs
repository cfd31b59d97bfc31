using System.Linq;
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

    // A new player wins quest 1: 100 coins and 150 exp (rank 1 -> 2), two drops of item 2 in one row, a mission
    // reward, the player's luck row (cards with luck), 5 hero medals; the last tap goes back to MainScene with the rewards.
    [Fact]
    public void AWonQuestShowsItsRewardsRankUpMissionsAndMedalsThenGoesBackToMainScene()
    {
        BattleTests.StartQuest(1).Server.State.Users[0].data.card.ForEach(c => c.luck = 1);
        int coins = WebModelData.GetInstance.UserInfos.GetItemCount(MasterData_Item.Items.InGameCurrency);
        BattleTests.DefeatEnemies();
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1 && EnemyManager.GetInstance.Enemies.Count > 0, 900);
        BattleTests.DefeatEnemies();
        Until(() => SceneManager.GetActiveScene().name == "BattleResultScene", 900);
        BattleResultSceneController result = Object.FindObjectOfType<BattleResultSceneController>();
        RankUpController rankUp = result.dropController.RankUpController;
        Until(() => rankUp.gameObject.activeSelf && rankUp.Level_Now.text == "2", 900);
        Assert.Equal(new[] { "100", "150", "1", "2", "45", "50" }, new[] { result.dropController.CoinText.text, result.dropController.ExpText.text,
            rankUp.Level_Before.text, rankUp.Level_Now.text, rankUp.Stamina_Before.text, rankUp.Stamina_Now.text });
        rankUp.OnTap_OK();
        Until(() => result.dropController.EntryHolder.childCount == 1 && !result.dropController.EntryHolder.GetComponentInChildren<BattleResultEntry>().IsPlaying, 900);
        Assert.Equal("2", result.dropController.EntryHolder.GetComponentInChildren<BattleResultEntry>().NumText.text);
        Assert.Equal("2", result.dropController.RankText.text);
        TapUntil(result, () => result.subMissionController.gameObject.activeSelf);
        PlayerLuckRewardEntry me = result.subMissionController.PlayerLuckEntries[0];
        Assert.Equal("1", result.subMissionController.SubMissionsEntries[0].NumText.text);
        Assert.Equal(WebModelData.GetInstance.UserInfos.nickname, me.UserName.text);
        Assert.Equal("10", me.Holder.GetComponentInChildren<LuckRewardEntry>().NumText.text);
        Assert.False(result.subMissionController.PlayerLuckEntries[1].gameObject.activeSelf);
        TapUntil(result, () => result.heroPointController.gameObject.activeSelf);
        Assert.Equal(new[] { "5", "x1", "-", "x1", "5" }, new[] { result.heroPointController.medalValue.text, result.heroPointController.rarityRate.text,
            result.heroPointController.isMultiRate.text, result.heroPointController.specialRate.text, result.heroPointController.totalValue.text });
        TapUntil(result, () => SceneManager.GetActiveScene().name == "RefreshAPIScene");
        Until(() => SceneManager.GetActiveScene().name == "MainScene" && WorldManager.GetInstance.IsReady, 1800);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(2, WebModelData.GetInstance.UserInfos.level);
        Assert.Equal(coins + 110, WebModelData.GetInstance.UserInfos.GetItemCount(MasterData_Item.Items.InGameCurrency));
        Assert.True(MasterData.IsQuestCleared(1)); // the quests it opens are unlocked
    }

    // Rank 4 with 350 of 400 exp gains 150: one rank-up to the top rank (5), then the drops.
    [Fact]
    public void ARankUpToTheTopRankStopsThere()
    {
        GameBoot game = BattleTests.StartQuest(1);
        game.Server.State.Users[0].data.level = WebModelData.GetInstance.UserInfos.level = 4;
        game.Server.State.Users[0].data.exp = 350;
        WebModelData.GetInstance.UserInfos.exp = 350;
        BattleTests.DefeatEnemies();
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1 && EnemyManager.GetInstance.Enemies.Count > 0, 900);
        BattleTests.DefeatEnemies();
        Until(() => SceneManager.GetActiveScene().name == "BattleResultScene", 900);
        BattleResultSceneController result = Object.FindObjectOfType<BattleResultSceneController>();
        Until(() => result.dropController.RankUpController.gameObject.activeSelf && result.dropController.RankUpController.Level_Now.text == "5", 900);
        Assert.Contains("last se jin_2", game.Show()); // the rank up's jingle
        result.dropController.RankUpController.OnTap_OK();
        Until(() => result.dropController.EntryHolder.childCount == 1, 900);
        Assert.Equal(1, result.dropController.EntryHolder.childCount);
        Assert.Equal(5, WebModelData.GetInstance.UserInfos.level);
    }

    // A player past the tutorial, holding 20 Spring Festival points (50 in all), wins the event's quest (4) with a
    // support who is no friend and no luck reward: 10 points gained, 30 held, 60 in all; then one prompt to follow the
    // support, whose YES follows on the server; the last tap goes back to MainScene, on the event top.
    [Fact]
    public void AnEventQuestShowsItsPointsThenOffersToFollowTheSupport()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        GameServer.State state = game.Server.State;
        GameServer.Item points = state.Users[0].data.item.Find(i => i.id == 1001);
        points.num = 20;
        points.total = 50;
        string ally = state.CreateUser("Ally", "ally", "").data.view_id;
        state.Save(System.IO.Path.Combine(game.DataDir, "server.json"));
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        game = BattleTests.StartQuest(4, game.DataDir);
        WebModelData.GetInstance.CurrentQuestModel.SelectedSupports.Add(new PlayerInfoModel { view_id = ally, nickname = "Ally" });
        BattleResultSceneController result = WinEventQuest();
        DialogFriendController follow = DialogManager.GetInstance.FriendDialog;
        TapUntil(result, () => follow.IsOpen);
        EventPointController shown = result.eventPointHolder.GetComponentInChildren<EventPointController>();
        Assert.Equal("120", result.dropController.CoinText.text); // quest 4's own coins
        Assert.Equal(new[] { "10", "30", "60" }, new[] { shown.EventPointText.text, shown.HavingEventPointText.text, shown.TotalEventPointText.text });
        Assert.Equal(string.Format(Localization.Get("Dialog_Follow_Description"), "Ally"), follow.Content.text);
        follow.OnTap_YES();
        Until(() => !follow.IsOpen, 900);
        Assert.Contains(ally, game.Server.State.Users[0].follows);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { 3, 4, 5 }.Select(id => game.Server.State.Users[0].doing[id])); // the quest challenges count the win
        TapUntil(result, () => SceneManager.GetActiveScene().name == "RefreshAPIScene");
        Until(() => SceneManager.GetActiveScene().name == "MainScene" && WorldManager.GetInstance.IsReady, 1800);
        Assert.True(WebModelData.GetInstance.UserInfos.IsFollowing(ally));
        Assert.Equal(30, WebModelData.GetInstance.UserInfos.GetEventPointCount(1001));
        game.Wait();
        Assert.Equal(UIMenuDefinitions.Menu.EventTopScene, UIMenuManager.GetInstance.CurrentMenu.MenuType);
    }

    // The same event quest won by a new player whose result bundle lacks the event's prefab: no points are shown and
    // the result still ends.
    [Fact]
    public void AnEventQuestWithoutItsResultPrefabStillEnds()
    {
        BattleTests.StartQuest(4);
        Host.Prefabs.Remove("Result/Event001001_QuestResult");
        BattleResultSceneController result = WinEventQuest();
        TapUntil(result, () => SceneManager.GetActiveScene().name == "RefreshAPIScene");
        Assert.Equal("RefreshAPIScene", SceneManager.GetActiveScene().name);
    }

    // Wins the started quest as the Spring Festival's event quest and passes its rank-up.
    static BattleResultSceneController WinEventQuest()
    {
        WebModelData.GetInstance.CurrentQuestModel.SelectedArea = WebModelData.GetInstance.MasterData.Areas.Find(x => x.event_id == 1001);
        EventManager.GetInstance.SetSelectEventID(1, 1001);
        Object.FindObjectOfType<EndGameWatcher>().setWin();
        Until(() => SceneManager.GetActiveScene().name == "BattleResultScene", 900);
        BattleResultSceneController result = Object.FindObjectOfType<BattleResultSceneController>();
        Until(() => result.dropController.RankUpController.gameObject.activeSelf, 900);
        result.dropController.RankUpController.OnTap_OK();
        return result;
    }

    // Taps "next" each frame, as a player who skips each stage.
    static void TapUntil(BattleResultSceneController result, System.Func<bool> done)
    {
        for (int i = 0; i < 900 && !done(); i++)
        {
            result.OnTap_Next();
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
