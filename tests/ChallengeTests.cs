/*
 * Boots a new player, marks the tutorial finished and boots again on the same data directory so
 * the second run starts past it. It then seeds the server user with challenge 1 cleared and
 * challenge 2 at three steps, and opens the challenge menu with the weekly reset stamp a week out
 * of date. The test checks the listed titles, the progress text, the cleared flags and that the
 * stamp is renewed. Claiming the cleared entry must add 50 of item 2 on both server and client and
 * give a stone, and only once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class ChallengeTests
{
    [Fact]
    public void TheChallengeMenuShowsProgressAndRewardsAndAClearedRewardIsClaimedOnce()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        // The stop and reboot make the new run read the tutorial step saved just above.
        game = GameBoot.Boot(game.DataDir);
        GameServer.User user = game.Server.State.Users[0];
        // Changed on the server before the first Wait, so the client loads them; three steps of
        // challenge 2 show as "3 / 10".
        user.cleared.Add(1);
        user.doing[2] = 3;
        // Read before any claim so the reward can be checked as a difference of exactly 50.
        int orbs = user.data.item.Find(i => i.id == 2).num;
        game.Wait();
        Host.Tap();
        game.Wait();
        // Last week's weekly reward was taken: the new week shows the weekly challenge again.
        WebModelData.GetInstance.MasterData.Challenges.GetChallengeForID(4).IsCompleted = true;
        // 8 * 24 * 3600 seconds is eight days back, past a week, so opening the menu must move the
        // stamp to about now, within the 60 seconds checked below.
        PlayerPrefsHelper.SetWeeklyChallengeResetTS(ApiManager.GetCurrentServerTimeStamp() - 8 * 24 * 3600);
        UIMenuManager.GetInstance.OpenMenu(Menu.Challenge);
        game.Wait();

        // Only active entries count, so the titles compared are the ones on screen.
        UIChallengeEntry[] entries = GameBoot.Live<UIChallengeEntry>().Where(e => e.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(new[] { "Make 5 friends", "Make 10 friends", "Weekly quests" }, entries.Select(e => e.ChallengeTitleText.text));
        string shown = game.Show();
        Assert.Contains("5 / 5", shown);
        Assert.Contains("3 / 10", shown);
        Assert.True(entries[0].IsCleared);
        Assert.False(entries[1].IsCleared);
        Assert.True(PlayerPrefsHelper.GetWeeklyChallengeResetTS() >= ApiManager.GetCurrentServerTimeStamp() - 60);

        entries[0].OnTap_Entry();
        game.Wait();
        Assert.Equal(orbs + 50, user.data.item.Find(i => i.id == 2).num);
        Assert.Equal(orbs + 50, WebModelData.GetInstance.UserInfos.GetItemCount(Models.MasterData_Item.Items.FreePurchaseItem));
        Assert.Equal(1, WebModelData.GetInstance.UserInfos.GetStoneCount(1));
        Assert.DoesNotContain("Make 5 friends", GameBoot.Live<UIChallengeEntry>().Where(e => e.gameObject.activeInHierarchy).Select(e => e.ChallengeTitleText.text));
        // A second tap on the claimed entry must leave the server count where the first claim put
        // it.
        entries[0].OnTap_Entry();
        game.Wait();
        Assert.Equal(orbs + 50, user.data.item.Find(i => i.id == 2).num);
        Assert.Empty(Host.Errors);
    }
}
