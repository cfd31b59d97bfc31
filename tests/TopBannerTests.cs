/*
 * Runs the top banner check in a logged-in game, and builds a title entry from a registered prefab
 * builder to see its label for an empty and a named achievement.
 */
using UnityEngine;
using Xunit;

public class TopBannerTests
{
    [Fact]
    public void TheBannerCheckKeepsTheLastBanner()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        // The component is added to a new GameObject by hand, and its check is started and waited
        // on directly.
        TopBannerCheckController check = new GameObject("TopBannerCheck").AddComponent<TopBannerCheckController>();
        check.DoTopBannerCheck();
        game.Wait();
        Assert.True(check.IsBannerChecked);
        Assert.Equal("banner_new.png", GameConfig.TopBannerData.image);
    }

    [Fact]
    public void TheTitleEntryNamesTheTitleOrNone()
    {

        // The user status menu that lists it is not in the first commit: an entry made as its prefab would be.
        Host.Prefabs["TitleEntry"] = root => root.AddComponent<UIChangeUserTitleEntry>();
        UIChangeUserTitleEntry entry = Object.Instantiate(Resources.Load<GameObject>("TitleEntry")).GetComponent<UIChangeUserTitleEntry>();
        // Id 0 gives the None label; an id that has achievement text shows that text instead.
        entry.Initialize(new Models.AchievementModel { id = 0 });
        Assert.Equal("None", entry.GetComponentInChildren<UnityEngine.UI.Text>().text);
        entry.Initialize(new Models.AchievementModel { id = 4, achievement = "Dragon Slayer" });
        Assert.Equal("Dragon Slayer", entry.GetComponentInChildren<UnityEngine.UI.Text>().text);
    }
}
