/*
 * Loads the quest's battle maps one at a time as additive scenes and tracks the gameplay points
 * each map holds. Start picks the map list (from the quest, or in debug builds from a
 * BattleMapOverrider), optionally resumes a saved index, and starts LoadBattleScene. That
 * coroutine also adds the victory stage when the current map is the last one, then PostMapLoading
 * collects warp points, interest points, SafeArea objects and objective items into lists.
 * GoToNextMap clears those lists, unloads the current scene, advances CurrentMapIndex and reloads
 * through LoadBattleScene. The GetClosest methods answer queries from the collected lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using Models;

public class BattleMapLoader : SimpleSingleton<BattleMapLoader>
{
    /// <summary>
    /// Used when the quest gives no positive victory map id.
    /// </summary>
    private const int DefaultVictoryMapID = 9001;

    private List<Models.MasterData_MapGroup> MapGroups = new List<MasterData_MapGroup>();

    private List<IGameplayPoint> NextMapWarpPoints = new List<IGameplayPoint>();

    private List<InterestPoint> InterestPoints = new List<InterestPoint>();
    private InterestPoint CurrInterestPoint = null;
    /// <summary>
    /// Interest points are visited by their Index field, starting at 1. The index only moves
    /// forward until PostMapLoading resets it.
    /// </summary>
    private int currInterestPointIndex = 1;
    private const int InterestPointDefaultIndex = 1;

    private List<IGameplayPoint> SafeAreas = new List<IGameplayPoint>();

    private List<IGameplayPoint> ObjectiveItems = new List<IGameplayPoint>();

    public bool IsLoaded { get; private set; }

    public bool IsSwitchingMap { get; private set; }

    public event System.Action OnStartMapSwitch;
    public event System.Action OnEndMapSwitch;

    public event System.Action OnMapLoaded;

    public int VictoryMapID = 0;

    public int CurrentMapIndex { get; private set; }

    public int MapCount => (MapGroups != null) ? MapGroups.Count : 0;

    public string CurrentMapName
    {
        get
        {
            return GetSceneNameForIndex(CurrentMapIndex);
        }
    }

    /// <summary>
    /// With no map groups, Count - 1 is -1, so this reads true.
    /// </summary>
    public bool IsOnLastMap
    {
        get
        {
            return CurrentMapIndex >= (MapGroups.Count - 1);
        }
    }

    public bool IsOnFirstMap
    {
        get
        {
            return CurrentMapIndex == 0;
        }
    }

    private void Start()
    {
        MapGroups.Clear();
        CurrentMapIndex = 0;

        var smartBeatManager = MonoSingleton<SmartBeatManager>.GetInstance;
        smartBeatManager.SetBattleMap("NONE");

        // Load using mounted data
        if (SceneHelper.IsCurrentSceneName("BattleScene"))
        {
            MapGroups = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.MapGroups;
            VictoryMapID = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.win_id;
        }

        // Load overrides
        if (Debug.isDebugBuild)
        {
            // A BattleMapOverrider with names replaces the quest's groups with new ones that carry
            // only map_id.
            var mapOverride = UnityEngine.Object.FindObjectOfType<BattleMapOverrider>();
            if (mapOverride != null && mapOverride.BattleMapNames.Count > 0)
            {
                MapGroups.Clear();
                for (int i = 0; i < mapOverride.BattleMapNames.Count; i++)
                {
                    MasterData_MapGroup mapGroup = new MasterData_MapGroup();
                    mapGroup.map_id = mapOverride.BattleMapNames[i];
                    MapGroups.Add(mapGroup);
                }
            }
        }

        if (MapGroups.Count > 0)
        {
            // Check for ingame load
            if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.ShouldExecuteInGameLoad)
            {
                CurrentMapIndex = SimpleSingleton<SaveManager>.GetInstance.GetSavedBattleMapIndex();
                // A saved index outside the list is clamped. For example, 5 with three groups
                // gives 2, and -1 gives 0.
                CurrentMapIndex = Mathf.Clamp(CurrentMapIndex, 0, MapGroups.Count - 1);
            }

            // Load the scene
            string battleSceneName = MapGroups[CurrentMapIndex].map_id;
            StartCoroutine(LoadBattleScene(battleSceneName));
        }
        else
        {
            // With no maps, debug builds still mark the loader as loaded and scan the open scene
            // for points; other builds log an error and reset the application.
            if (Debug.isDebugBuild)
            {
                IsLoaded = true;
                PostMapLoading();
            }
            else
            {
                Debug.LogError("No map group found.");
                ApplicationManager.Reset();
            }
        }
    }

    private void PostMapLoading()
    {
        // Appends without clearing; GoToNextMap_IE clears the lists.
        NextMapWarpPoints.AddRange(UnityEngine.Object.FindObjectsOfType<NextMapWarpPoint>());
        InterestPoints.AddRange(UnityEngine.Object.FindObjectsOfType<InterestPoint>());
        SafeAreas.AddRange(UnityEngine.Object.FindObjectsOfType<SafeArea>());
        ObjectiveItems.AddRange(UnityEngine.Object.FindObjectsOfType<ItemEffect_ObjectiveItem>());

        // Each newly loaded map restarts the interest-point sequence at index 1.
        currInterestPointIndex = InterestPointDefaultIndex;
    }

    private IEnumerator LoadBattleScene(string sceneName)
    {
        // Start loading
        IsLoaded = false;
        // Held until the map, any victory stage and the point lists are all ready.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
        MonoSingleton<WorldManager>.GetInstance.SetBGLoadingPriorityToHigh();

        // Check if a scene was supplied
        if (!string.IsNullOrEmpty(sceneName))
        {
            var battleMapPath = $"BattleScenes/Stages/{sceneName}/{sceneName}";
            {
                var operation = AssetLoader.AddLevelAsync(battleMapPath);
                yield return operation;
            }
        }

        // Load victory stage
        if (IsOnLastMap)
        {
            // Falls back to DefaultVictoryMapID when the quest's id is zero or negative. The id is
            // both the folder and the scene name.
            string victoryScene = (VictoryMapID <= 0) ? DefaultVictoryMapID.ToString() : VictoryMapID.ToString();
            var victoryMapPath = $"BattleScenes/VictoryStages/{victoryScene}/{victoryScene}";
            {
                var operation = AssetLoader.AddLevelAsync(victoryMapPath);
                yield return operation;
            }
        }

        MonoSingleton<WorldManager>.GetInstance.RevertBGLoadingPriority();

        var smartBeatManager = MonoSingleton<SmartBeatManager>.GetInstance;
        smartBeatManager.SetBattleMap(sceneName);

        // Fires before PostMapLoading, so handlers still find the point lists empty.
        if (OnMapLoaded != null)
        {
            OnMapLoaded();
        }

        PostMapLoading();
        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
        IsLoaded = true;
    }

    private string GetSceneNameForIndex(int index)
    {
        // Out-of-range indexes give an empty name, which LoadBattleScene treats as no map to load.
        if (index < 0 || index >= MapGroups.Count)
        {
            return string.Empty;
        }

        return MapGroups[index].map_id;
    }

    [ContextMenu("Go to next map")]
    public Coroutine GoToNextMap()
    {
        // Refused on the last map and while a switch is running. The index therefore never passes
        // the last group, and the victory stage is not unloaded here.
        if (!IsOnLastMap && !IsSwitchingMap)
        {
            return StartCoroutine(GoToNextMap_IE());
        }
        return null;
    }

    public void PlayMapBGM()
    {
        // Guards against an index past the list. Ids of zero or less play no BGM.
        if (MapGroups.Count > CurrentMapIndex)
        {
            var currMap = MapGroups[CurrentMapIndex];
            int bgmID = currMap.normal_bgm_id;

            if (bgmID > 0)
            {
                SoundManager.PlayBGM(bgmID.ToString(), false);
            }
        }
    }

    public void StopMapBGM()
    {
        SoundManager.StopBGM();
    }

    private IEnumerator GoToNextMap_IE()
    {
        IsSwitchingMap = true;

        // Cleared before unloading so queries made during the switch return null instead of points
        // from the scene being removed.
        NextMapWarpPoints.Clear();
        InterestPoints.Clear();
        SafeAreas.Clear();
        ObjectiveItems.Clear();

        if (OnStartMapSwitch != null)
        {
            OnStartMapSwitch();
        }

        // Unload the current map
        yield return SceneManager.UnloadSceneAsync(CurrentMapName);

        // Travel to next map
        CurrentMapIndex++;

        // The old scene is gone and the new one is not loaded yet, which makes this the low point
        // for freeing memory.
        ApplicationManager.FreeMemoryIfNecessary();
        GC.Collect(); // Might help a bit.

        var newSceneName = GetSceneNameForIndex(CurrentMapIndex);
        // Waited on, so OnEndMapSwitch fires only after the next map and its points are fully
        // loaded.
        yield return StartCoroutine(LoadBattleScene(newSceneName));

        if (OnEndMapSwitch != null)
        {
            OnEndMapSwitch();
        }

        IsSwitchingMap = false;
    }

    /// <summary>
    /// Iterate through the list and find the closest point.
    /// </summary>
    private IGameplayPoint GetClosestPointFromList(List<IGameplayPoint> list, Vector3 position)
    {
        IGameplayPoint ret = null;
        // -1 marks that no point has been found yet. Comparing squared distances keeps the same
        // order as real distances without a square root. Inactive points are skipped, and an empty
        // or all-inactive list gives null.
        float closestDistance = -1.0f;

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].isActiveAndEnabled)
            {
                float testDist = (list[i].LocalTransform.position - position).sqrMagnitude;
                if (closestDistance < 0.0f || testDist < closestDistance)
                {
                    closestDistance = testDist;
                    ret = list[i];
                }
            }
        }

        return ret;
    }

    public IGameplayPoint GetClosestWarpPoint(Vector3 position)
    {
        return GetClosestPointFromList(NextMapWarpPoints, position);
    }

    public IGameplayPoint GetClosestInterestPoint(Vector3 position)
    {
        // Ignores position. It keeps the current point while its object is active, otherwise it
        // searches upward by Index: with points 1, 2 and 3 and point 1 inactive, the search passes
        // 1 and settles on 2.
        if (CurrInterestPoint == null || false == CurrInterestPoint.gameObject.activeInHierarchy)
        {
            CurrInterestPoint = null;
            while (CurrInterestPoint == null)
            {
                // The search stops once the index passes the number of points, so indexes are
                // expected to run from 1 to Count. Past that it returns null.
                if (currInterestPointIndex > InterestPoints.Count)
                    break;
                CurrInterestPoint = InterestPoints.Find(x => x.Index == currInterestPointIndex);
                if (CurrInterestPoint == null || !CurrInterestPoint.gameObject.activeInHierarchy)
                {
                    CurrInterestPoint = null;
                    currInterestPointIndex++;
                }
            }
        }

        return CurrInterestPoint;
    }

    public IGameplayPoint GetClosestSafeArea(Vector3 position)
    {
        return GetClosestPointFromList(SafeAreas, position);
    }

    public IGameplayPoint GetClosestObjectiveItem(Vector3 position)
    {
        return GetClosestPointFromList(ObjectiveItems, position);
    }
}
