/*
 * Drives whole quests end to end through the running game. StartQuest logs a new player in,
 * reaches MainScene, fills the current quest model with a quest and a two-card deck and loads
 * BattleScene; each test then acts on the battle through its managers or scripted drags and taps
 * and checks the scene it ends in. Until advances the game one frame at a time until a condition
 * holds or a frame budget runs out. StartQuest must run before any battle manager is read, since
 * those instances only exist once BattleScene is in battle.
 */
using System.Linq;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
    // A new player reaches MainScene; the quest menus are not there yet, so the quest is filled as they would.
    public static GameBoot StartQuest(int questID, string dataDir = null)
    {
        // dataDir is passed through, so a caller can start from a data directory whose saved
        // server state it prepared beforehand, as the event-quest result test does.
        GameBoot game = LoginTests.LogInNewPlayer(dataDir);
        game.Wait();
        Host.Tap();
        Until(() => SceneManager.GetActiveScene().name == "MainScene" && WorldManager.GetInstance.IsReady, 900);
        game.Wait();
        WebModelData data = WebModelData.GetInstance;
        QuestModel quest = data.CurrentQuestModel;
        // List.Find yields null when no quest has this id, so questID must exist in the master
        // quests or the battle starts with no selected quest.
        quest.SelectedQuest = data.MasterData.Quests.Find((MasterData_Quest x) => x.quest_id == questID);
        quest.CurrentDeck = new CurrentBattleDeck(PlayerInfoModel.GenerateMyModel());
        // The deck built from the player's own model is emptied, so only the two cards added below
        // make it up; the first battle test asserts exactly two players.
        quest.CurrentDeck.Characters.Clear();
        foreach (int card in new[] { 10010020, 30010020 })
            quest.CurrentDeck.Characters.Add(BattleCharacterModel.FromCard(data.MasterData.Cards.Find((MasterData_Card x) => x.card_id == card), 5));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        WorldManager.LoadLevel("BattleScene", true);
        // HasInstance is checked first so GetInstance is never read before the battle's manager
        // exists.
        Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, 900);
        return game;
    }

    public static void DefeatEnemies()
    {
        // ToList takes a snapshot, so the loop is unaffected if the manager's list changes as
        // enemies die. Each enemy takes at most 100 hits of 10, so 1000 damage in all; one still
        // alive after that is left, and the caller's later waits and asserts catch it.
        foreach (var enemy in EnemyManager.GetInstance.Enemies.ToList())
            for (int i = 0; i < 100 && !enemy.Entity.DeathController.IsDead; i++)
                DamageManager.GetInstance.DoDamage(PlayerManager.GetInstance.MyPlayer.Entity, enemy.Entity, 10f, false);
    }

    [Fact]
    public void QuestLoadsItsMapDeckAndEnemiesThenWinsOverTwoMapsToTheResult()
    {
        GameBoot game = StartQuest(1);
        Assert.True(BattlePhaseManager.GetInstance.IsInBattle);
        // Quest 1 spans two maps: index 0 loads 101000101, and clearing its enemies moves the
        // loader to index 1, 101000102.
        Assert.Equal("101000101", BattleMapLoader.GetInstance.CurrentMapName);
        Assert.Equal(2, PlayerManager.GetInstance.MyDeck.Players.Count);
        Assert.Equal(2, EnemyManager.GetInstance.Enemies.Count);
        DefeatEnemies();
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1, 900);
        Assert.Equal("101000102", BattleMapLoader.GetInstance.CurrentMapName);
        // The second map's enemies spawn after the switch; calling DefeatEnemies on the
        // still-empty list would do nothing, so this wait is needed.
        Until(() => EnemyManager.GetInstance.Enemies.Count > 0, 900);
        DefeatEnemies();
        RunUntilScene("BattleResultScene", 900);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
        // Convert.ToInt32 reads the stored value whatever numeric type it was boxed as; a win
        // stores 1 and the lost-battle test expects 0.
        Assert.Equal(1, System.Convert.ToInt32(WebModelData.GetInstance.CurrentQuestModel.Data.QuestResultData["win"]));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheNextMapAnswersTheGameplayPointQueriesAndADefeatedEnemysDropFliesToItsIcon()
    {
        StartQuest(1);
        // Drops are set before the enemies die, so a defeat has a coin drop to spawn.
        WebModelData.GetInstance.CurrentQuestModel.Data.EnemyDrops = new System.Collections.Generic.Dictionary<int, int> { { 1, 1 } };
        AEntityContainer wolf = EnemyManager.GetInstance.Enemies[0];
        DefeatEnemies();
        AFXController drop = Object.FindObjectsOfType<AFXController>().First(x => x.name.StartsWith("FX_DropCoin"));
        Vector3 start = drop.transform.position;
        Host.Frame();
        // One frame after spawning, the drop must be nearer the coin icon than where it started,
        // which shows it moving towards the icon.
        Assert.True((drop.transform.position - BattleUIController.GetInstance.Drop_CoinIconTransform.position).magnitude < (start - BattleUIController.GetInstance.Drop_CoinIconTransform.position).magnitude);
        // The switch must have finished, so each query below answers from the second map's scene
        // and not the first's.
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1 && !BattleMapLoader.GetInstance.IsSwitchingMap, 900);
        BattleMapLoader maps = BattleMapLoader.GetInstance;
        foreach (IGameplayPoint point in new[] { maps.GetClosestWarpPoint(Vector3.zero), maps.GetClosestInterestPoint(Vector3.zero), maps.GetClosestSafeArea(Vector3.zero), maps.GetClosestObjectiveItem(Vector3.zero) })
            Assert.Equal("101000102", point.LocalTransform.gameObject.scene.name);
    }

    static void RunUntilScene(string scene, int frames)
    {
        Until(() => SceneManager.GetActiveScene().name == scene, frames);
    }

    // Frames run faster than real time: each lets the server's thread answer.
    internal static void Until(System.Func<bool> done, int frames)
    {
        // The condition is checked before each frame, so one already true costs no frame; when the
        // budget runs out the loop returns quietly, leaving any failure to the caller's assert.
        for (int i = 0; i < frames && !done(); i++)
        {
            System.Threading.Thread.Sleep(1);
            Host.Frame();
        }
    }

    [Fact]
    public void EnemiesFightBackAndALostBattleGoesToRefreshAPIScene()
    {
        StartQuest(1);
        // With every hero at 1 HP the enemies' attacks end the battle; a loss leads to
        // RefreshAPIScene rather than the result scene.
        foreach (var hero in PlayerManager.GetInstance.MyDeck.Players)
            hero.Entity.CharacteristicsController.CurrHP = 1;
        RunUntilScene("RefreshAPIScene", 1800);
        Assert.Equal("RefreshAPIScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0, System.Convert.ToInt32(WebModelData.GetInstance.CurrentQuestModel.Data.QuestResultData["win"]));
    }

    [Fact]
    public void ABossMissionShowsItsTimeLeftAndIsLostWhenTheTimeRunsOut()
    {
        StartQuest(2);
        Host.Frames(30);
        TimerUIController timer = Object.FindObjectOfType<TimerUIController>();
        // After 30 frames the boss mission's timer reads 02 : 59; the loss then needs a far larger
        // frame budget than the other tests.
        Assert.Equal("02 : 59", timer.TimeText.text);
        RunUntilScene("RefreshAPIScene", 7200);
        Assert.Equal("RefreshAPIScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ASkillTapHitsTheEnemiesAndTheInputModeCyclesAndIsKept()
    {
        StartQuest(1);
        EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
        SkillUIController button = Object.FindObjectOfType<SkillUIManager>().CurrentSkillSet.SkillUIControllers[0];
        // The tap is made only once the first skill can be used, waiting up to 300 frames.
        Until(() => hero.SkillController.ActiveSkillList[0].CanBeUsed, 300);
        button.OnTap_Skill();
        Until(() => EnemyManager.GetInstance.Enemies.Exists(x => x.Entity.CharacteristicsController.CurrHP < x.Entity.CharacteristicsController.MaxHP) && BattleCutInManager.GetInstance.CutIn_SkillName.SkillName.text == "Skill 1", 900);
        Assert.Contains(EnemyManager.GetInstance.Enemies, x => x.Entity.CharacteristicsController.CurrHP < x.Entity.CharacteristicsController.MaxHP);
        Assert.Equal("Skill 1", BattleCutInManager.GetInstance.CutIn_SkillName.SkillName.text);
        Assert.False(button.BlinkTweener.enabled); // the spent skill does not blink

        // Manual until the tutorial is finished; then Manual, SemiAuto, Auto and back, saved.
        BattleGameManager.GetInstance.SwitchToNextInputType();
        // From Manual the first switch gives SemiAuto and the second gives Auto, which is saved to
        // prefs as 3; in Auto the hero moves with no input, which the position wait shows.
        Assert.Equal(BattleGameManager.PlayerInputTypes.SemiAuto, BattleGameManager.GetInstance.CurrentInputType);
        BattleGameManager.GetInstance.SwitchToNextInputType();
        Assert.Equal(3, PlayerPrefsHelper.GetBattleInputMode());
        Vector3 start = hero.LocalTransform.position;
        Until(() => hero.LocalTransform.position != start, 900);
        Assert.NotEqual(start, hero.LocalTransform.position);
        BattleGameManager.GetInstance.SwitchToNextInputType();
        Assert.Equal(BattleGameManager.PlayerInputTypes.Manual, BattleGameManager.GetInstance.CurrentInputType);

        // The chain change brings the partner in, and the skill buttons follow it.
        AEntityContainer first = PlayerManager.GetInstance.MyPlayer;
        SkillUIManager skills = Object.FindObjectOfType<SkillUIManager>();
        // The chain change makes the partner the active player, and the skill set rebuilds with
        // one button per skill of that player.
        skills.OnTap_SkillChain();
        Assert.NotEqual(first, PlayerManager.GetInstance.MyPlayer);
        Assert.Equal(PlayerManager.GetInstance.MyPlayer.Entity.SkillController.ActiveSkillList.Count, skills.CurrentSkillSet.SkillUIControllers.Count);
    }

    [Fact]
    public void ARestartOffersToResumeTheQuestAtItsSavedMapAndTheEndClearsTheSave()
    {
        GameBoot game = StartQuest(1);
        // The hero's figures as launched, raised as a gadget would: the resumed battle has them too.
        BattleCharacterModel hero = WebModelData.GetInstance.CurrentQuestModel.CurrentDeck.Characters[0];
        // The model is changed after launch; the resumed battle's ATK must match it, so the saved
        // battle carries the deck model's figures.
        hero.atk += 33;
        DefeatEnemies();
        Until(() => BattleMapLoader.GetInstance.CurrentMapIndex == 1 && EnemyManager.GetInstance.Enemies.Count > 0, 900);
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        // Booting again on the same data directory restarts from the saved state; one tap leads to
        // a YES/NO dialog whose YES resumes the quest on map index 1.
        game = GameBoot.Boot(game.DataDir);
        game.Wait();
        Host.Tap();
        Until(() => DialogManager.GetInstance.YESNOController.IsOpen, 900);
        DialogManager.GetInstance.YESNOController.OnTap_YES();
        Until(() => BattlePhaseManager.HasInstance() && BattlePhaseManager.GetInstance.IsInBattle, 1800);
        Assert.Equal("101000102", BattleMapLoader.GetInstance.CurrentMapName);
        Assert.Equal(hero.atk, PlayerManager.GetInstance.MyPlayer.Entity.CharacteristicsController.ATK);
        DefeatEnemies();
        RunUntilScene("BattleResultScene", 900);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
        // Reaching the result deletes the battle_save file and clears the saved map index, so the
        // prefs read falls back to its -1 default.
        Assert.False(System.IO.File.Exists(FileTools.GetFullPath("battle_save")));
        Assert.Equal(-1, PlayerPrefsHelper.GetIntValue("key_save_battle_map_index", -1));
    }

    // Manual: a drag walks the hero along it as the battle camera sees it (turned a quarter here), a tap attacks.
    [Fact]
    public void AManualBattleIsWonWithDragAndTapAlone()
    {
        GameBoot game = StartQuest(1);
        EntityController hero = PlayerManager.GetInstance.MyPlayer.Entity;
        // With the camera turned 90 degrees about y, the drag moves the hero along +x while z
        // stays 0 to three decimals.
        BattleCameraController.GetInstance.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        game.Run("drag 0 120 10");
        Assert.True(hero.LocalTransform.position.x > 0.3f);
        Assert.Equal(0f, hero.LocalTransform.position.z, 3);
        // Run("tap") sits inside the condition, so a tap is made on each frame until the result
        // scene appears.
        Until(() => game.Run("tap") != null && SceneManager.GetActiveScene().name == "BattleResultScene", 3000);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, System.Convert.ToInt32(WebModelData.GetInstance.CurrentQuestModel.Data.QuestResultData["win"]));
    }

    [Fact]
    public void ASkillOffersTheChainChangeOnceTheWaitingPartnerHasChargedItsSPAndTheChainPassesToIt()
    {
        StartQuest(1);
        PlayerDeck deck = PlayerManager.GetInstance.MyDeck;
        AEntityContainer partner = deck.GetInactivePlayer();
        SkillUIManager skills = Object.FindObjectOfType<SkillUIManager>();
        // The partner's SP and the active skill must both be ready; until the skill is tapped the
        // chain change stays hidden.
        Until(() => partner.Entity.SkillController.ActiveSkillList[0].HasEnoughSP && deck.ActivePlayer.Entity.SkillController.ActiveSkillList[0].CanBeUsed, 900);
        Assert.False(skills.ChainChangeContainer.gameObject.activeSelf);
        skills.CurrentSkillSet.SkillUIControllers[0].OnTap_Skill();
        Assert.True(skills.ChainChangeContainer.gameObject.activeSelf);
        skills.OnTap_SkillChain();
        Assert.Equal(partner, PlayerManager.GetInstance.MyPlayer);
        // After the chain passes, the partner's current command is the skill.
        Assert.Equal(EntityCommandController.PlayerActions.Skill, partner.Input.CommandController.CurrentCommand.playerAction);
    }

    // The ford's foe would fell a party that stands still before the time runs out; one kept away from it survives.
    [Fact]
    public void SurviveIsWonWhenItsTimeRunsOut()
    {
        GameBoot game = StartQuest(6);
        // The long drag keeps the party moving away from the foe for the whole of the quest's
        // time, which the 4500-frame budget covers.
        game.Run("drag 0 -300 3600");
        RunUntilScene("BattleResultScene", 4500);
        Assert.Equal("Hold the Ford", WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.name);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheSafeAreaIsWonByWalkingIntoIt()
    {
        GameBoot game = StartQuest(7);
        // Quest 7 is won by the upward drag alone, before any enemy needs to be fought.
        game.Run("drag 0 300 60");
        RunUntilScene("BattleResultScene", 900);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheItemMissionWantsBothRelicsPickedUp()
    {
        GameBoot game = StartQuest(8);
        game.Run("drag 0 300 40");
        // After the first drag one relic is still active and the battle continues, so a single
        // pickup does not win; the second drag collects the other.
        Assert.Single(Object.FindObjectsOfType<ItemEffect_ObjectiveItem>(), x => x.isActiveAndEnabled);
        Assert.Equal(BattlePhaseManager.States.Battle, BattlePhaseManager.GetInstance.CurrentState);
        game.Run("drag -300 0 60");
        RunUntilScene("BattleResultScene", 900);
        Assert.Equal("BattleResultScene", SceneManager.GetActiveScene().name);
    }
}
