/*
 * Drives the friend menu against the game's server: followers listed and sorted, following and
 * unfollowing through the friend dialog, the mutual list, search by view id, and the challenge
 * count a follow raises. Rows, Row and Count read the live UI, so each sees the list as the last
 * wait left it. Other users are created and edited directly in game.Server.State, and the
 * assertions check both that state and the device's copy.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class FriendTests
{
    /// <summary>
    /// Inactive entries are left out, and sibling index gives the order on screen.
    /// </summary>
    static string[] Rows()
    {
        return GameBoot.Live<UIFriendListEntry>().Where(e => e.gameObject.activeInHierarchy).OrderBy(e => e.transform.GetSiblingIndex()).Select(e => e.NameText.text).ToArray();
    }

    static UIFriendListEntry Row(string name)
    {
        return GameBoot.Live<UIFriendListEntry>().First(e => e.gameObject.activeInHierarchy && e.NameText.text == name);
    }

    static string Count()
    {
        // The parent check limits the match to the friend list's own count text.
        return GameBoot.Live<Text>().First(t => t.name == "countText" && t.gameObject.activeInHierarchy && t.GetComponentInParent<MainUI_FriendListController>() != null).text;
    }

    [Fact]
    public void TheFriendListFollowsAndUnfollowsOnTheServerSortsAndSearches()
    {
        // The finished tutorial step is stored in prefs, then the game is stopped and booted again
        // on the same data so the new start reads it.
        GameBoot game = LoginTests.LogInNewPlayer();
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        game = GameBoot.Boot(game.DataDir);
        GameServer.State state = game.Server.State;
        GameServer.User me = state.Users[0];
        // Created after the boot but before the wait, so the login that the wait runs already sees
        // both users following the player.
        GameServer.User alice = state.CreateUser("Alice", "uuid-a", ""), bob = state.CreateUser("Bob", "uuid-b", "");
        // Bob's later login puts him above Alice in the list's default order.
        alice.login_ts = 1000;
        bob.login_ts = 2000;
        alice.follows.Add(me.data.view_id);
        bob.follows.Add(me.data.view_id);
        alice.data.card[0].level = 5;
        game.Wait();
        // Taps past the title screen.
        Host.Tap();
        game.Wait();
        UIMenuManager.GetInstance.OpenMenu(Menu.Challenge);
        game.Wait();
        UIMenuManager.GetInstance.OpenMenu(Menu.Friend);
        game.Wait();
        MainUI_FriendController friends = Object.FindObjectOfType<MainUI_FriendController>();

        friends.OnTap_FollowerList();
        game.Wait();
        Assert.Equal(Menu.FriendList, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Equal(new[] { "Bob", "Alice" }, Rows());
        // The count pairs the number of rows with the list's limit.
        Assert.Equal("2/30", Count());

        // The sort menu's choice orders the rows: Alice's leader card has the higher level.
        MainUI_FriendListController list = Object.FindObjectOfType<MainUI_FriendListController>();
        list.OnTap_Sort();
        game.Wait();
        MainUI_CardSortController sort = Object.FindObjectOfType<MainUI_CardSortController>();
        sort.OnTap_SortType(CardInventory_Sort.SortTypes.Level);
        sort.OnTap_Confirm();
        game.Wait();
        Assert.Equal(new[] { "Alice", "Bob" }, Rows());

        // Alice follows the player but is not followed back, so her row offers a follow.
        Row("Alice").OnTap_Entry();
        Assert.Equal("Follow Alice?", DialogManager.GetInstance.FriendDialog.Content.text);
        DialogManager.GetInstance.FriendDialog.OnTap_YES();
        game.Wait();
        Assert.Equal(new[] { alice.data.view_id }, me.follows);
        Assert.Equal(1, me.doing[1]); // "Make 5 friends" counts the follows, on the device at once
        Assert.Equal(1, WebModelData.GetInstance.UserInfos.GetDoingChallengeForID(1).count);
        // Followed back, Alice leaves the follower list, leaving Bob and a count of 1.
        Assert.Equal(new[] { "Bob" }, Rows());
        Assert.Equal("1/30", Count());
        Assert.False(DialogManager.GetInstance.FriendDialog.IsOpen);

        UIMenuManager.GetInstance.Back();
        game.Wait();
        friends.OnTap_FollowEachOtherList();
        game.Wait();
        Assert.Equal(new[] { "Alice" }, Rows());
        Row("Alice").OnTap_Entry();
        Assert.Equal("Stop following Alice?", DialogManager.GetInstance.FriendDialog.Content.text);
        DialogManager.GetInstance.FriendDialog.OnTap_YES();
        game.Wait();
        Assert.Empty(me.follows);
        Assert.Empty(Rows());
        // The mutual list has its own limit in its count text.
        Assert.Equal("0/15", Count());

        UIMenuManager.GetInstance.Back();
        game.Wait();
        friends.OnTap_Search(bob.data.view_id);
        game.Wait();
        Assert.Equal(new[] { "Bob" }, Rows());
        // Search results show an empty count text.
        Assert.Equal("", Count());

        // Back from the friend menu, the challenge list it was opened over shows the new follow's count.
        Row("Bob").OnTap_Entry();
        DialogManager.GetInstance.FriendDialog.OnTap_YES();
        game.Wait();
        UIMenuManager.GetInstance.Back();
        game.Wait();
        Assert.Equal(Menu.Challenge, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.Contains("1 / 5", game.Show());
        Assert.Empty(Host.Errors);
    }
}
