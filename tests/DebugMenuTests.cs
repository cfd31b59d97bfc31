/*
 * Checks the debug overlay, whose lines Host.GUILines captures and whose buttons Host.PressButton
 * presses by label. Outside a debug build it draws nothing. Inside one it lets the values page run
 * an action and step an int field, lets the general page switch quality and reset the game, and
 * lets the event page set event points on the server. Debug.isDebugBuild is set back in a finally
 * block so later tests run without the overlay.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugMenuTests
{
    class Probe : MonoBehaviour
    {
        /// <summary>
        /// The int field the values page edits through its [-] and [+] buttons.
        /// </summary>
        public int Count;
    }

    static void Press(string button)
    {
        Host.PressButton(button);
        // Two frames pass after each press so the next GUI lines reflect it.
        Host.Frames(2);
    }

    static bool Shows(string line)
    {
        // Matches any part of a line, so labels with extra text around them still count.
        return Host.GUILines.Any(l => l.Contains(line));
    }

    [Fact]
    public void TheDebugPanelsShowOnlyInDebugBuildsListTheirValuesAndSendEventPoints()
    {
        // Without a debug build the overlay draws no lines at all.
        LoginTests.LogInNewPlayer();
        Assert.Empty(Host.GUILines);

        Debug.isDebugBuild = true;
        try
        {
            GameBoot game = LoginTests.LogInNewPlayer();
            Assert.Equal(new[] { "[DEBUG]" }, Host.GUILines);

            // The values page: an action (as BattleScene's "Toggle colliders") and an int editor.
            int toggled = 0;
            DebugValuesWatcher.AddAction(() => toggled++, "Toggle colliders");
            Probe probe = new GameObject("Probe").AddComponent<Probe>();
            // A step of 2, so one press on "+" takes Count from 0 to 2.
            DebugValuesWatcher.AddDebugValue<Probe, int>(probe, p => p.Count, 2);
            Press("DEBUG");
            Press("DEBUG VALUES");
            Assert.True(Shows("Count : 0 [-] [+]"), string.Join("\n", Host.GUILines));
            Press("Toggle colliders");
            Press("+");
            Assert.Equal(1, toggled);
            Assert.Equal(2, probe.Count);

            Press("GENERAL");
            Assert.True(Shows("Current scene : TopScene"));
            Assert.True(Shows("[RESET GAME]"));
            // Read before the switch so a changed line proves the quality changed.
            string quality = Host.GUILines.First(l => l.StartsWith("Current quality"));
            Press("Quality switch");
            Assert.NotEqual(quality, Host.GUILines.First(l => l.StartsWith("Current quality")));

            // The event page: choose an event, type its points and set them on the server.
            Press("Event Watcher");
            Press("Get Event Recode");
            Press("Select Event Title");
            Assert.True(Shows("[Spring Festival]"));
            Press("Spring Festival");
            Assert.True(Shows("Now Select Event ID : 001001"));
            Host.TypeGUIText("250");
            Press("Set");
            game.Wait();
            Assert.Equal(250, WebModelData.GetInstance.UserInfos.GetEventPointCount(1001));
            Assert.Equal(250, game.Server.State.Users[0].data.item.Find(i => i.id == 1001).num);
            Assert.True(Shows("Now Event Point : 250"));
            // Text that does not parse sends the count the +/- buttons set.
            Press("+");
            Host.TypeGUIText("abc");
            Press("Set");
            game.Wait();
            Assert.Equal(350, game.Server.State.Users[0].data.item.Find(i => i.id == 1001).num);

            Press("Move Event Top");
            game.Wait();
            Assert.Equal(UIMenuDefinitions.Menu.EventTopScene, UIMenuManager.GetInstance.CurrentMenu.MenuType);

            Press("GENERAL");
            Press("RESET GAME");
            game.Wait();
            // After the reset the player is logged in again.
            Assert.True(WebModelData.GetInstance.UserAccount.IsLoggedIn);
        }
        finally
        {
            Debug.isDebugBuild = false;
        }
    }
}
