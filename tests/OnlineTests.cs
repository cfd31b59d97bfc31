/*
 * Drives the game's online play end to end: a new player hosts a room as master client and guests
 * join, ready up, and follow the host into the battle and its results. Guests are faked in two
 * ways. One is in-process, through AddGuest and simulated RPCs. The other is a SecondStart child
 * process that plays the guest from typed commands against the same room service. Until pumps
 * frames while the room service's thread answers, and Sent checks the RPCs recorded so far by the
 * action ID they carry. PointRoomServiceHere must set the address before any test connects, which
 * is why it runs as a module initializer.
 */
using System.Linq;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class OnlineTests
{
    // The tests' own room service, on a free port: other test runs on this machine have theirs.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointRoomServiceHere()
    {
        // Port 0 makes the OS pick a free loopback port. The listener is started only so that port
        // can be read, and it is stopped again to release it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        PhotonNetwork.ServiceAddress = "127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
    }

    /// <summary>
    /// The controller is looked up afresh on each read, so it follows the menu when it is rebuilt,
    /// as after ReplaceMenu. First throws if no live controller exists, which fails the test.
    /// </summary>
    static MainUI_MatchmakingController Matchmaking { get { return GameBoot.Live<MainUI_MatchmakingController>().First(); } }

    // A new player who has won the first quest takes an online quest (2 unless told) from the quest menus: Online, the deck, launch.
    static GameBoot OpenMatchmaking(string area = "Prologue", string questName = "The Old Bridge")
    {
        // After each tap, Wait lets the opened menu appear before the next FindObjectOfType looks
        // for it. Without the waits, the lookups would find nothing or the previous menu.
        GameBoot game = LoginTests.LogInNewPlayer();
        game.Wait();
        Host.Tap();
        game.Wait();
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        // The win on quest 1 is added only to the client's loaded user model, after login, so the
        // quest menus offer the next quest.
        WebModelData.GetInstance.UserInfos.quest.Add(new UserQuestModel { quest_id = 1, win_cnt = 1 });
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Quest();
        game.Wait();
        Object.FindObjectOfType<MainUI_QuestCategoryController>().OnTap_MainQuest();
        game.Wait();
        // First throws InvalidOperationException if no area entry shows the requested name.
        GameBoot.Live<UIAreaEntry>().First(x => x.AreaName.text == area).OnTap_Entry();
        game.Wait();
        GameBoot.Live<UIChapterEntry>().First().OnTap_Entry();
        game.Wait();
        // List.Find returns null when no quest has that name, so the tap that follows then throws.
        Object.FindObjectOfType<MainUI_QuestSelectionController>().CurrentQuests.Find(x => x.QuestName.text == questName).OnTap_Entry();
        game.Wait();
        Object.FindObjectOfType<MainUI_QuestConfirmationController>().OnTap_Online();
        game.Wait();
        Object.FindObjectOfType<MainUI_DeckSelectionController>().OnTap_LaunchQuest();
        game.Wait();
        return game;
    }

    [Fact]
    public void AnOnlineQuestLaunchedFromTheQuestMenusHostsARoomWithTheMasterInTheFirstSlotAndTheBackLeavesIt()
    {
        GameBoot game = OpenMatchmaking();
        Assert.Equal(Menu.Matchmaking, UIMenuManager.GetInstance.CurrentMenu.MenuType);
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        // The room is made for three players, which matches the three matchmaking entries checked
        // below.
        Assert.Equal(3, PhotonNetwork.room.maxPlayers);
        Assert.Equal(2, PhotonNetwork.room.GetQuestID());
        Assert.Equal(PhotonNetwork.room.name, Matchmaking.RoomNameText.text);
        Assert.Equal(WebModelData.GetInstance.UserInfos.nickname, Matchmaking.MatchmakingEntries_Three[0].NameText.text);
        // The second slot is shown from the start, but its waiting marker appears only once the
        // room is opened to matchmaking.
        Assert.True(Matchmaking.MatchmakingEntries_Three[1].gameObject.activeSelf);
        Assert.False(Matchmaking.MatchmakingEntries_Three[1].WaitingContainer.activeSelf);

        // The toggle opens the room to matchmaking and closes it again.
        Matchmaking.OnTap_Matchmaking(true);
        game.Wait();
        Assert.True(PhotonNetwork.room.visible && PhotonNetwork.room.GetIsInMatchmaking());
        Assert.True(Matchmaking.MatchmakingEntries_Three[1].WaitingContainer.activeSelf);
        Matchmaking.OnTap_Matchmaking(false);
        game.Wait();
        Assert.False(PhotonNetwork.room.visible || PhotonNetwork.room.GetIsInMatchmaking());

        // Back from the matchmaking menu ends the whole connection, not only the room.
        UIMenuManager.GetInstance.Back(true);
        game.Wait();
        Assert.False(PhotonNetwork.connected);
    }

    // A remote player joins with its player properties, as its client would set them.
    static PhotonPlayer AddGuest(string nickname, string viewID)
    {
        // The guest's single character is built from this master-data card, and the last test
        // checks that this card's id arrives in the network deck.
        MasterData_Card card = WebModelData.GetInstance.MasterData.Cards.GetCardForCardId(10010020);
        // The player info travels as JSON under KEY_PlayerInfo. Ready starts false, so the host
        // shows the guest as not ready until SetMatchmakingReady is called.
        PlayerInfoModel info = new PlayerInfoModel { nickname = nickname, view_id = viewID, characters = { new PlayerCharacterModel(card, 5, 1) } };
        return PhotonNetwork.AddRemotePlayer(nickname, new ExitGames.Client.Photon.Hashtable
        {
            { PhotonPlayerExtension.KEY_NickName, nickname }, { PhotonPlayerExtension.KEY_API_ViewID, viewID },
            { PhotonPlayerExtension.KEY_PlayerInfo, HTTP.JsonSerializer.Encode(info) }, { PhotonPlayerExtension.KEY_MatchMakingReady, false },
        });
    }

    // Runs frames until done: how many depends on how fast the server's thread answers, so the bound is only a cap.
    static void Until(System.Func<bool> done)
    {
        // If done never holds, the loop just stops after WaitCap frames and the following
        // assertion reports the failure. The one-millisecond sleep gives the server thread time to
        // answer between frames.
        for (int i = 0; i < GameBoot.WaitCap && !done(); i++)
        {
            System.Threading.Thread.Sleep(1);
            Host.Frame();
        }
    }

    static bool Sent(NetworkManager.GenericActionIDs action)
    {
        // Index 1 of each sent RPC's parameters is read as the generic action ID. Both sides are
        // compared as ints.
        return PhotonNetwork.SentRPCs.Exists(x => (int)x.parameters[1] == (int)action);
    }

    [Fact]
    public void AGuestJoinsSetsReadyAndTheHostsLaunchTakesBothIntoBattleWhereAMasterSwitchEndsIt()
    {
        GameBoot game = OpenMatchmaking();
        // Two guests join, but only Guest readies below, so the launch should drop Late.
        PhotonPlayer guest = AddGuest("Guest", "900");
        PhotonPlayer late = AddGuest("Late", "901");
        game.Wait();
        Assert.Equal("Guest", Matchmaking.MatchmakingEntries_Three[1].NameText.text);
        Assert.False(Matchmaking.MatchmakingEntries_Three[1].ReadyContainer.activeSelf);
        // The launch stays disabled while the only joined guests are not ready.
        Assert.False(Matchmaking.LaunchQuestButton.interactable);

        guest.SetMatchmakingReady(true);
        game.Wait();
        Assert.True(Matchmaking.MatchmakingEntries_Three[1].ReadyContainer.activeSelf);
        Assert.True(Matchmaking.LaunchQuestButton.interactable);

        // The launch drops the guest not ready, lists the others, starts the quest and waits for the guest's data.
        Matchmaking.OnTap_LaunchQuest();
        // Sending QuestDataReady is the point by which the room must be closed and the
        // participants recorded, so the asserts below wait for it.
        Until(() => Sent(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady));
        Assert.False(PhotonNetwork.room.open);
        // Participants are listed by view ID, the host's first and then the ready guest's.
        Assert.Equal(new[] { WebModelData.GetInstance.UserInfos.view_id, "900" }, PhotonNetwork.room.GetParticipatingPlayers());
        Assert.DoesNotContain(late, PhotonNetwork.playerList);
        // This simulates the guest's FROMCLIENT reply. The host waits for it before it sends
        // StartQuest and enters the battle.
        PhotonNetwork.ReceiveRPC(NetworkManager.GetInstance.PhotonView, guest, "RPC_ReceiveAction", guest.ID, (int)NetworkManager.GenericActionIDs.FROMCLIENT_QuestDataReady);
        Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle);
        // StartQuest goes AllViaServer, so the host itself also receives it through the server.
        Assert.Contains(PhotonNetwork.SentRPCs, x => x.target == PhotonTargets.AllViaServer && (int)x.parameters[1] == (int)NetworkManager.GenericActionIDs.FROMMASTER_StartQuest);
        Assert.True(WebModelData.GetInstance.CurrentQuestModel.IsOnlineQuest);

        // The guest's deck comes from its buffered message; when it leaves, its deck plays on as AI.
        NetworkPlayerLoader loader = Object.FindObjectOfType<NetworkPlayerLoader>();
        // This simulates the guest's deck-spawn RPC on the loader's own PhotonView, with the
        // arguments its client would send.
        PhotonNetwork.ReceiveRPC(loader.GetComponent<PhotonView>(), guest, "SpawnPlayerDeckOnNetwork", guest, 2000, 2001, 2002);
        Until(() => PlayerManager.GetInstance.NetworkDecks.Count > 0);
        PlayerDeck deck = NetworkPlayerLoader.GetNetworkPlayerDeck(guest);
        Assert.Equal("Guest", deck.PlayerInfoModel.nickname);
        Assert.Equal(10010020, deck.Players.Single().Entity.ModelCharacter.data_id);
        // The quest's member data holds exactly one co-player, the guest, by its view ID.
        Assert.Equal("900", WebModelData.GetInstance.CurrentQuestModel.Data.memberData.Single().view_id); // the result's co-player
        // Removing the guest empties NetworkDecks and marks its player info offline. The deck
        // object is still held here so that flag can be checked.
        PhotonNetwork.RemoveRemotePlayer(guest);
        game.Wait();
        Assert.Empty(PlayerManager.GetInstance.NetworkDecks);
        Assert.False(deck.PlayerInfoModel.IsOnline);

        // A master switch leaves the network and freezes the battle under its dialog; its OK fades out to RefreshAPIScene, back to MainScene.
        NetworkManager.GetInstance.OnMasterClientSwitched(PhotonNetwork.player);
        game.Wait();
        Assert.True(DialogManager.GetInstance.OKController.IsOpen);
        Assert.False(PhotonNetwork.connected);
        // A time scale of 0 freezes the battle behind the dialog. It is back at 1 once MainScene
        // is reached.
        Assert.Equal(0f, Time.timeScale);
        DialogManager.GetInstance.OKController.OnTap_OK();
        // IsExiting and the next scene are set before the scene actually changes, so they are
        // awaited separately from the arrival in MainScene.
        Until(() => BattleGameManager.GetInstance.IsExiting && WorldManager.NextScene == "RefreshAPIScene");
        Assert.True(BattleGameManager.GetInstance.IsExiting);
        Assert.Equal("RefreshAPIScene", WorldManager.NextScene);
        Until(() => SceneManager.GetActiveScene().name == "MainScene" && WorldManager.GetInstance.IsReady);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AnErrorDuringTheLaunchLeavesTheRoomAndTheReopenedMenuTakesJoinersAgain()
    {
        GameBoot game = OpenMatchmaking();
        PhotonPlayer guest = AddGuest("Guest", "900");
        game.Wait();
        guest.SetMatchmakingReady(true);
        game.Wait();
        // The error comes once the quest has started on the server and the guests are told to prepare.
        Matchmaking.OnTap_LaunchQuest();
        // The error fires only after QuestDataReady has gone out, so it hits a launch already
        // under way.
        Until(() => Sent(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady));
        Assert.True(Sent(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady));
        NetworkManager.GetInstance.FireErrorEvent("Lost");
        game.Wait();
        Assert.True(DialogManager.GetInstance.OKController.IsOpen);
        Assert.False(PhotonNetwork.connected);
        DialogManager.GetInstance.OKController.OnTap_OK();
        game.Wait();

        // Reopening the menu in this mode creates a fresh room for the quest still selected. The
        // Matchmaking property then finds the new controller.
        MainUI_MatchmakingController.ReplaceMenu(MainUI_MatchmakingController.InitializeModes.CreateRoomForSelectedQuest);
        game.Wait();
        PhotonPlayer second = AddGuest("Second", "902");
        game.Wait();
        // The new guest is taken in, which shows the rebuilt room accepts joiners.
        Assert.Contains(second, PhotonNetwork.playerList);
        Assert.Equal(PhotonNetwork.room.name, Matchmaking.RoomNameText.text);
    }

    // A second start on this machine (its own process and data; its own server unless given this one's address) that
    // shares this one's room service; it runs the typed commands and answers what they printed.
    sealed class SecondStart : System.IDisposable
    {
        readonly System.Diagnostics.Process process;

        public SecondStart(string server = null)
        {
            // Standard input, output and error are redirected so Run can type commands and read
            // replies. Start.dll is taken from the test output folder, and --rooms gives it this
            // run's room service address.
            var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in new[] { System.IO.Path.Combine(System.AppContext.BaseDirectory, "Start.dll"), "--rooms", PhotonNetwork.ServiceAddress })
                start.ArgumentList.Add(arg);
            // With no server given, the child starts its own game server. The last test passes
            // this one's address so both players share it.
            if (server != null)
                foreach (string arg in new[] { "--server", server })
                    start.ArgumentList.Add(arg);
            process = System.Diagnostics.Process.Start(start);
            // Error output is read into an empty handler so the child never blocks on a full error
            // pipe.
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
        }

        public string Run(params string[] commands)
        {
            foreach (string command in commands)
                process.StandardInput.WriteLine(command);
            // "end" is not a command. The child's "unknown command: end" line therefore marks
            // where this batch's output stops, so each Run returns only what its own commands
            // printed. If the child exits first, ReadLine returns null and the loop ends.
            process.StandardInput.WriteLine("end");
            var printed = new System.Text.StringBuilder();
            for (string line; (line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("unknown command: end");)
                printed.AppendLine(line);
            return printed.ToString();
        }

        public void Dispose()
        {
            // The child is asked to quit, given 20 seconds to exit, and killed after that.
            process.StandardInput.WriteLine("quit");
            if (!process.WaitForExit(20000))
                process.Kill();
        }
    }

    [Fact]
    public void ASecondStartIsRefusedAWrongCodeJoinsByCodeAndAtRandomReadiesAndTheLaunchTakesBothIntoBattle()
    {
        using SecondStart guest = new SecondStart();
        // The child is started before the host logs in, and the host then opens its room to
        // matchmaking.
        GameBoot game = OpenMatchmaking();
        Matchmaking.OnTap_Matchmaking(true);
        game.Wait();
        // A new player past the tutorial.
        Assert.Contains("scene: MainScene", guest.Run("wait", "call DialogAgreementController.OnTap_YES", "wait", "call PlayerPrefsHelper.SetTutorialStep 7", "tap", "wait", "show"));

        // The "1" prefix makes a code that names no room, so the join fails with the error dialog,
        // whose OK closes it.
        string refused = guest.Run("call UIMenuManager.OpenMenu Multi_RoomCodeInput", "wait", "text MainUI_Multi_RoomCodeInputController.RoomCodeText 1" + PhotonNetwork.room.name,
            "call MainUI_Multi_RoomCodeInputController.OnTap_JoinRoom", "wait", "show", "call DialogOKController.OnTap_OK", "wait");
        Assert.Contains("OKController/Content: " + Localization.Get("ERROR_PHOTON_FAILED_JOIN_ROOM"), refused);
        Assert.Contains("RoomNameText: " + PhotonNetwork.room.name, guest.Run("text MainUI_Multi_RoomCodeInputController.RoomCodeText " + PhotonNetwork.room.name,
            "call MainUI_Multi_RoomCodeInputController.OnTap_JoinRoom", "wait", "show"));
        // The host sees the join as two players and the guest's Back as one again.
        Until(() => PhotonNetwork.playerList.Length == 2);
        guest.Run("call UIMenuManager.Back true", "wait");
        Until(() => PhotonNetwork.playerList.Length == 1);

        // The random join of the story finds this room, open to matchmaking; the guest's ready lets the host launch.
        guest.Run("call UIMenuManager.OpenMenu Multi_QuestCategory", "wait", "call MainUI_Multi_QuestCategoryController.OnTap_Category Story", "wait");
        // The guest was left in the Story random join, which should have found this open room.
        Launch(game, guest);
        Assert.Equal(2, PhotonNetwork.room.GetParticipatingPlayers().Length);
    }

    // The guest readies, the host launches: both reach the battle.
    static void Launch(GameBoot game, SecondStart guest)
    {
        guest.Run("call MainUI_MatchmakingController.OnTap_SetReady", "wait");
        // otherPlayers[0] is the only guest, so its ready flag is the one the launch button waits
        // on.
        Until(() => PhotonNetwork.playerList.Length == 2 && PhotonNetwork.otherPlayers[0].IsMatchmakingReady());
        Assert.True(Matchmaking.LaunchQuestButton.interactable);
        Matchmaking.OnTap_LaunchQuest();
        Until(() => Sent(NetworkManager.GenericActionIDs.FROMMASTER_QuestDataReady));
        string guestBattle = string.Empty;
        // The guest is polled up to 20 times, and the host gets a Wait after each poll, because
        // both processes must progress for the guest to reach BattleScene.
        for (int i = 0; i < 20 && !guestBattle.Contains("scene: BattleScene"); i++)
        {
            guestBattle = guest.Run("wait", "show");
            game.Wait();
        }
        Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle);
        Assert.Contains("scene: BattleScene", guestBattle);
    }

    [Fact]
    public void InTheOnlineBattleEachHasTheOthersDeckTheGuestMirrorsTheHostsEnemiesAndBothReachTheirResultsAndFollowEachOther()
    {
        // A different quest is used, because the test needs its battle to run over several maps.
        GameBoot game = OpenMatchmaking("The Green Road", "Wolves on the Road");
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished); // past the tutorial, as the guest, so the results offer the follow
        // The guest's start shares this one's game server, where it makes its own account.
        using SecondStart guest = new SecondStart(game.Server.BaseUri.Authority);
        guest.Run("wait", "call DialogAgreementController.OnTap_YES", "wait", "call PlayerPrefsHelper.SetTutorialStep 7", "tap", "wait",
            "call UIMenuManager.OpenMenu Multi_RoomCodeInput", "wait", "text MainUI_Multi_RoomCodeInputController.RoomCodeText " + PhotonNetwork.room.name,
            "call MainUI_Multi_RoomCodeInputController.OnTap_JoinRoom", "wait");
        Launch(game, guest);
        // Exactly one network deck, the guest's, is expected, along with enemies on the first map.
        Until(() => PlayerManager.GetInstance.NetworkDecks.Count == 1 && EnemyManager.GetInstance.Enemies.Count > 0);
        Assert.NotEmpty(PlayerManager.GetInstance.NetworkDecks[0].Players);
        // The guest spawns none of its own: the enemies it has are the host's.
        Assert.Contains("IsEssentialEnemyRemaining -> True", guest.Run("wait", "call EnemyManager.IsEssentialEnemyRemaining"));

        // The host's blows kill them on both; the guest, taking the kill and the switch together, shows map 2's enemy and
        // sees it die. The host's win ends the guest's battle too, and each finishes the quest on the server with the
        // other in its player rows.
        BattleTests.DefeatEnemies();
        // Map index 1 is the second map, reached after the first map's enemies die.
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1 && EnemyManager.GetInstance.Enemies.Count > 0);
        Assert.Contains("EnemyHolder/EnemyContainer(Clone): ", guest.Run("wait", "show EntityContainer_Enemy"));
        BattleTests.DefeatEnemies();
        // A single host frame is run before the guest is asked whether its enemy container is
        // still valid.
        Host.Frame();
        Assert.Contains("IsValid -> False", guest.Run("wait", "call EntityContainer_Enemy.IsValid"));
        // At most five more maps are cleared, and the loop stops as soon as the battle ends.
        for (int map = 0; map < 5 && BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle; map++)
        {
            BattleTests.DefeatEnemies();
            game.Wait();
        }
        Until(() => SceneManager.GetActiveScene().name == "BattleResultScene");
        // The host's result lists only the guest as a member.
        Assert.Single(WebModelData.GetInstance.CurrentQuestModel.Data.memberData);
        string result = string.Empty;
        // The guest taps through its rank-up and result screens until its player row shows the
        // host's name.
        for (int i = 0; i < 20 && !result.Contains("Player1/UserName"); i++)
            result = guest.Run("wait", "call RankUpController.OnTap_OK", "call BattleResultSceneController.OnTap_Next", "show");
        Assert.Contains("SubMissions/Player1/UserName: " + WebModelData.GetInstance.UserInfos.nickname, result);

        // Each follows the other from its result: both follows are on the server and in each friend menu's list.
        BattleResultSceneController hostResult = Object.FindObjectOfType<BattleResultSceneController>();
        RankUpController rankUp = hostResult.dropController.RankUpController;
        // On each pass, an open rank-up is closed and Next is tapped, until the result offers the
        // follow dialog.
        Until(() => { if (rankUp.gameObject.activeSelf) rankUp.OnTap_OK(); hostResult.OnTap_Next(); return DialogManager.GetInstance.FriendDialog.IsOpen; });
        DialogManager.GetInstance.FriendDialog.OnTap_YES();
        string guestID = WebModelData.GetInstance.CurrentQuestModel.Data.memberData.Single().view_id, hostID = WebModelData.GetInstance.UserInfos.view_id;
        Until(() => !DialogManager.GetInstance.FriendDialog.IsOpen);
        // The host's server record is Users[0], and it now follows the guest. The guest's record
        // is found by its view ID below.
        Assert.Equal(new[] { guestID }, game.Server.State.Users[0].follows);
        Assert.Equal(guestID, WebModelData.GetInstance.UserInfos.GetFriendUserList(UserFriendModel.UserState.Follow).Single().user.view_id);
        // The guest keeps tapping Next until its own follow dialog appears, then accepts it.
        for (int i = 0; i < 20 && !result.Contains("FriendDialog/Content"); i++)
            result = guest.Run("call BattleResultSceneController.OnTap_Next", "wait", "show");
        guest.Run("call DialogFriendController.OnTap_YES", "wait");
        Assert.Equal(new[] { hostID }, game.Server.State.Users.Single(u => u.data.view_id == guestID).follows);
        // The guest finishes its results back in MainScene, where its friend menu's mutual list
        // should show the host.
        for (int i = 0; i < 20 && !result.Contains("scene: MainScene"); i++)
            result = guest.Run("call BattleResultSceneController.OnTap_Next", "wait", "show");
        Assert.Contains("FriendEntry(Clone)/NameText: " + WebModelData.GetInstance.UserInfos.nickname, guest.Run("call UIMenuManager.OpenMenu Friend", "wait", "call MainUI_FriendController.OnTap_FollowEachOtherList", "wait", "show"));
    }

    [Fact]
    public void ARandomJoinWithNoOpenRoomCreatesOneAndAMissingRoomCodeGivesTheErrorDialog()
    {
        // The player logs in without OpenMatchmaking, so no room exists before the random join.
        GameBoot game = LoginTests.LogInNewPlayer();
        game.Wait();
        Host.Tap();
        game.Wait();
        // This player has won the first quest, which unlocks the online quest 2 of the story.
        WebModelData.GetInstance.UserInfos.quest.Add(new UserQuestModel { quest_id = 1, win_cnt = 1 });
        UIMenuManager.GetInstance.OpenMenu(Menu.Multi_QuestCategory);
        game.Wait();
        // A random join that finds no open room creates one at once. The room is visible, in
        // matchmaking, and waiting for players.
        GameBoot.Live<MainUI_Multi_QuestCategoryController>().First().OnTap_Category(MasterData_Area.AreaTypes.Story);
        game.Wait();
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        Assert.Equal(2, PhotonNetwork.room.GetQuestID());
        Assert.True(PhotonNetwork.room.visible && PhotonNetwork.room.GetIsInMatchmaking());
        Assert.Equal(MainUI_MatchmakingController.states.WaitForPlayers, Matchmaking.CurrentState);
        UIMenuManager.GetInstance.Back(true);
        game.Wait();

        UIMenuManager.GetInstance.OpenMenu(Menu.Multi_RoomCodeInput);
        game.Wait();
        MainUI_Multi_RoomCodeInputController codeInput = GameBoot.Live<MainUI_Multi_RoomCodeInputController>().First();
        // No room has this code, so the join fails with the error dialog and the player stays out
        // of any room.
        codeInput.RoomCodeText.text = "12345";
        codeInput.OnTap_JoinRoom();
        game.Wait();
        Assert.True(DialogManager.GetInstance.OKController.IsOpen);
        Assert.False(PhotonNetwork.inRoom);
    }
}
