/*
 * Start runs once per battle. It waits for the first map, spawns the local deck, runs StartMap_IE,
 * then waits for the world before going through Intro into Battle. Each later map runs StartMap_IE
 * again through the map loader's end-of-switch event. During Battle the master client moves to the
 * next map and sends the result, and the other clients follow through received RPC actions.
 * SetResult enters Result once, and Result_IE finishes the quest on the server before leaving the
 * game.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The course of a battle: loading (map, deck, enemies), the intro, the fight map after map, and the result that
/// finishes the quest on the server and leaves the scene.
/// </summary>
public class BattlePhaseManager : SimpleSingleton<BattlePhaseManager>
{
    public enum States
    {
        Loading,
        Intro,
        Battle,
        Result
    }

    public enum Results
    {
        Win,
        Lose,
        CancelBattleFromMasterSwitch
    }

    public event Action<States> OnChangePhase;

    /// <summary>
    /// Only SetPhase assigns this, so OnChangePhase fires on every change and its listeners read
    /// the new state.
    /// </summary>
    public States CurrentState { get; private set; }

    public bool IsInBattle
    {
        get { return CurrentState == States.Battle; }
    }

    private IEnumerator Start()
    {
        // This is subscribed before the first map is awaited, so every later map switch runs
        // StartMap_IE. The first map is started directly further down.
        BattleMapLoader.GetInstance.OnEndMapSwitch += OnEndMapSwitch;
        while (!BattleMapLoader.GetInstance.IsLoaded)
        {
            yield return null;
        }
        var quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
        PlayerDeckLoadOperation deckOp = PlayerLoader.GetInstance.SpawnDeck(quest.CurrentDeck, 0);
        yield return deckOp;
        PlayerManager.GetInstance.AddLocalPlayerDeck(deckOp.GetResult());
        if (quest.IsOnlineQuest)
        {
            // The other players spawn this deck from the buffered message.
            NetworkPlayerLoader.GetInstance.BroadcastDeck(deckOp.GetResult());
        }
        yield return StartMap_IE();
        // The intro waits for WorldManager to be ready, which comes after the first map's enemies
        // are spawned.
        while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
        {
            yield return null;
        }
        SetPhase(States.Intro);
        yield return BattleCutInManager.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Intro);
        SetPhase(States.Battle);
    }

    /// <summary>
    /// Sets up the current map in this order: heroes at the start, its enemies preloaded then
    /// spawned, a battle save holding the map index, then its music. It runs from Start for the
    /// first map and from OnEndMapSwitch for each map switched to.
    /// </summary>
    private IEnumerator StartMap_IE()
    {
        PlayerManager.GetInstance.WarpHeroesToStart();
        yield return EnemyManager.GetInstance.PreloadEnemies_IE();
        EnemyManager.GetInstance.SpawnInitEnemies();
        SimpleSingleton<SaveManager>.GetInstance.SaveBattle(BattleMapLoader.GetInstance.CurrentMapIndex);
        BattleMapLoader.GetInstance.PlayMapBGM();
    }

    private void OnEndMapSwitch()
    {
        StartCoroutine(StartMap_IE());
    }

    private void OnEnable()
    {
        MonoSingleton<NetworkManager>.GetInstance.OnReceiveRPCAction += OnReceiveRPCAction;
    }

    private void OnDisable()
    {
        // Unsubscribes only while a NetworkManager instance exists.
        if (NetworkManager.HasInstance())
        {
            MonoSingleton<NetworkManager>.GetInstance.OnReceiveRPCAction -= OnReceiveRPCAction;
        }
    }

    // Online, the master decides the map switches and the result; the others follow its word.
    private void OnReceiveRPCAction(PhotonPlayer from, NetworkManager.GenericActionIDs action)
    {
        // Non-master clients switch map here, matching what Update does on the master, so every
        // client clears its enemies before GoToNextMap.
        if (action == NetworkManager.GenericActionIDs.BattleMapSwitchStart)
        {
            EnemyManager.GetInstance.Clear();
            BattleMapLoader.GetInstance.GoToNextMap();
        }
        else if (action == NetworkManager.GenericActionIDs.EndQuest_Win || action == NetworkManager.GenericActionIDs.EndQuest_Lose)
        {
            SetResult(action == NetworkManager.GenericActionIDs.EndQuest_Win ? Results.Win : Results.Lose);
        }
    }

    private void Update()
    {
        var mapLoader = BattleMapLoader.GetInstance;
        // Only the master checks for a cleared map. IsSwitchingMap keeps it from starting a second
        // switch while one runs, and the last map never triggers a switch.
        if (IsInBattle && NetworkManager.IsMasterClient && !mapLoader.IsOnLastMap && !mapLoader.IsSwitchingMap && !EnemyManager.GetInstance.IsEssentialEnemyRemaining())
        {
            // The other clients are told first, then the master clears and switches itself.
            MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(NetworkManager.GenericActionIDs.BattleMapSwitchStart, PhotonTargets.Others, new object[0]);
            EnemyManager.GetInstance.Clear();
            mapLoader.GoToNextMap();
        }
    }

    private void SetPhase(States phase)
    {
        CurrentState = phase;
        if (OnChangePhase != null)
        {
            OnChangePhase(phase);
        }
    }

    public void SetWin()
    {
        SetResult(Results.Win);
    }

    public void SetLose()
    {
        SetResult(Results.Lose);
    }

    private void SetResult(Results result)
    {
        // The Result check makes a result final, so a later SetWin, SetLose or received end action
        // is ignored and Result_IE runs once.
        if (CurrentState != States.Result)
        {
            // Only the master broadcasts the result, so a non-master that gets here through the
            // RPC handler does not send it back.
            if (NetworkManager.IsMasterClient)
            {
                MonoSingleton<NetworkManager>.GetInstance.SendRPCAction(result == Results.Win ? NetworkManager.GenericActionIDs.EndQuest_Win : NetworkManager.GenericActionIDs.EndQuest_Lose, PhotonTargets.Others, new object[0]);
            }
            SetPhase(States.Result);
            StartCoroutine(Result_IE(result));
        }
    }

    private IEnumerator Result_IE(Results result)
    {
        bool isWin = result == Results.Win;
        yield return BattleCutInManager.GetInstance.PlayCutIn(isWin ? BattleCutInManager.BattleCutIns.Win : BattleCutInManager.BattleCutIns.Lose);
        if (isWin)
        {
            var victory = FindObjectOfType<BattleVictoryAnimationController>();
            if (victory != null)
            {
                yield return victory.LaunchVictoryAnimation();
            }
        }
        // AddMissingComponent reuses a controller already on this object, and ExitGame runs only
        // after the finish request's coroutine ends.
        yield return gameObject.AddMissingComponent<QuestFinishAPIController>().LaunchAPI(isWin);
        BattleGameManager.GetInstance.ExitGame(result);
    }
}
