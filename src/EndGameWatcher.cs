/*
 * Decides when a battle is won or lost. Start builds win and lose condition lists from the
 * selected quest's main mission and leaves the component disabled. When BattlePhaseManager enters
 * the Battle phase, each condition receives OnLevelLoaded and Update starts running. Each frame
 * every condition is updated, but only the master client evaluates them and reports the outcome to
 * BattlePhaseManager, after which endGame stops further checks.
 */
using UnityEngine;
using System.Collections.Generic;


public class EndGameWatcher : MonoBehaviour {

	/// <summary>
	/// Gates Update together with enabled. It is set true on entering battle and false once an
	/// outcome is reported, which stops the checks.
	/// </summary>
	bool CheckEndGame;


    // list of conditions to WIN
    private List<AEndGameCondition> WinConditions = new List<AEndGameCondition>();
    // list of conditions to LOSE
    private List<AEndGameCondition> LoseConditions = new List<AEndGameCondition>();

    void Start () 
	{
		CheckEndGame = false;
		// Disabled so that Update does not run until the Battle phase begins.
		enabled = false;

        SimpleSingleton<BattlePhaseManager>.GetInstance.OnChangePhase += OnPhaseChange;

        InitializeEndGameConditions();
	}

    /// <summary>
    ///  Initialise the current win/lose conditions depending on the current quest/mission
    /// </summary>
    private void InitializeConditionsFromMission(Models.MasterData_Quest_Mission mission)
    {
        // Both lists are cleared first, so calling this again replaces the conditions instead of
        // appending to them.
        WinConditions.Clear();
        LoseConditions.Clear();

        // With no mission, as when no quest is selected, extermination is the only win condition.
        if (mission == null)
        {
            WinConditions.Add(new EndGameCondition_Extermination());
            return;
        }
        switch (mission.ObjectiveType) {
            case Models.MasterData_Quest_Mission.ObjectiveTypes.BossExtermination:
                WinConditions.Add(new EndGameCondition_Extermination());
                // A value2 above zero also adds a timer as a lose condition; zero or below adds
                // none.
                if( mission.value2 > 0 )
                {
                    LoseConditions.Add(new EndGameCondition_Timer(mission.value2, EndGameCondition_Timer.TimerDesign.Survive));
                }
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.NormalExtermination:
                WinConditions.Add(new EndGameCondition_Extermination());
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.OtherExtermination:
                WinConditions.Add(new EndGameCondition_Extermination());
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.SafeArea:
                WinConditions.Add(new EndGameCondition_TargetArea());
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.AreaProtection:
                WinConditions.Add(new EndGameCondition_Extermination());
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.Survive:


                // A survive mission is won by the timer built from value1 alone.
                WinConditions.Add(new EndGameCondition_Timer(mission.value1, EndGameCondition_Timer.TimerDesign.Survive));
                break;
            // These two types add no condition and are caught by the fallback below.
            case Models.MasterData_Quest_Mission.ObjectiveTypes.Protection_1:
            case Models.MasterData_Quest_Mission.ObjectiveTypes.Protection_2:
                break;
            case Models.MasterData_Quest_Mission.ObjectiveTypes.ItemCollection:
                WinConditions.Add(new EndGameCondition_Item(mission.value1));
                break;
        }


        // A mission left with no conditions, such as the protection types or an unlisted type,
        // gets an error log and extermination as its win condition, so the battle can still end.
        if(WinConditions.Count == 0 && LoseConditions.Count == 0)
        {
            Debug.LogError("NO END GAME CONDITIONS SET !");
            WinConditions.Add(new EndGameCondition_Extermination());
        }
    }

    /// <summary>
    /// Initialize the current win/lose conditions matching the current quest/mission data.
    /// </summary>
    private void InitializeEndGameConditions() 
	{
        Models.MasterData_Quest_Mission mission = null;

        // With no selected quest, mission stays null and the null branch of
        // InitializeConditionsFromMission applies.
        if ( MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null )
        {
            int missionID = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.main_mission_id;
            mission = MonoSingleton<WebModelData>.GetInstance.MasterData.QuestMissions.GetMissionForMissionID(missionID);
        }

        InitializeConditionsFromMission(mission);
    }

    /// <summary>
    ///  Called on game battle phase change
    /// </summary>
    private void OnPhaseChange(BattlePhaseManager.States newPhase)
    { 
		// Conditions receive OnLevelLoaded before checking is switched on.
		if(newPhase == BattlePhaseManager.States.Battle)
        {
            WinConditions.ForEach(x => x.OnLevelLoaded());
            LoseConditions.ForEach(x => x.OnLevelLoaded());

            onEnterBattle();
        }
    }
	void onEnterBattle()
	{

		CheckEndGame = true;
		enabled = true;
	}


    private void endGame()
    {
        enabled = false;
		CheckEndGame = false;
    }

    private bool checkWin()
    {
        // A win needs the last map loaded with no map switch in progress, and every win condition
        // verified. An empty win list counts as verified.
        if( SimpleSingleton<BattleMapLoader>.GetInstance.IsSwitchingMap == false && SimpleSingleton<BattleMapLoader>.GetInstance.IsOnLastMap == true )
        {
            if( WinConditions.Exists(x => x.IsVerified == false) == false )
            {
                return true;
            }
        }
        return false;
    }

    private bool checkLose()
    {
        // If all players are defeated
        if (SimpleSingleton<PlayerManager>.GetInstance.HasAnyValidEntity() == false)
        {
            return true;
        }

        // If any lose condition is satisfied
        for( int i = 0; i < LoseConditions.Count; i++ )
        {
            // One verified lose condition is enough, whereas every win condition must hold.
            if( LoseConditions[i].IsVerified )
            {
                return true;
            }
        }
        return false;
    }


	// Test methods
	[ContextMenu("Force WIN")]
	public void setWin()
	{
		endGame ();

        SimpleSingleton<BattlePhaseManager>.GetInstance.SetWin();
	}

	[ContextMenu("Force LOSE")]
	public void setLose()
	{
		endGame ();

        SimpleSingleton<BattlePhaseManager>.GetInstance.SetLose();
    }

    // Update is called once per frame
    void Update () 
	{
        if (MonoSingleton<WorldManager>.GetInstance.IsReady == false)
            return;

        if (SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle && CheckEndGame )
        {
            // Conditions are updated on every client, even though only the master client acts on
            // them.
            for (int i = 0; i < LoseConditions.Count; i++)
            {
                LoseConditions[i].Update();
            }

            for (int i = 0; i < WinConditions.Count; i++)
            {
                WinConditions[i].Update();
            }


            // Only the master client decides, and not after a master change. Win is checked before
            // lose, so if both hold in the same frame the battle is won.
            if (NetworkManager.IsMasterClient && SimpleSingleton<BattleNetworkManager>.GetInstance.ChangedMasterClient == false)
            {
                if( checkWin() )
                {
                    setWin();
                    return;
                }

                if( checkLose() )
                {
                    setLose();
                    return;
                }
            }
        }
	}
}
