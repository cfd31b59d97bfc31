/*
 * Gates scene changes on a ready flag and on a list of loading locks held by MonoBehaviours. On
 * Awake and after each non-additive scene load, waitLoadingLocks marks the manager not ready,
 * waits until every lock is released or its owner destroyed, then starts a transition, raises
 * OnEndWorldLoading and becomes ready. LoadLevel is accepted only while ready, unless forced; it
 * waits for locks, raises background loading priority and OnStartWorldLoading, runs a transition,
 * then loads the scene directly or through LoadingScene. That load's sceneLoaded event starts the
 * next wait, which lowers the priority again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class WorldManager : MonoSingleton<WorldManager>
{
    public event System.Action OnStartWorldLoading;
    public event System.Action OnEndWorldLoading;

    public static string NextScene { get; private set; }
    public int LoadingLockCount { get { return LockOwners.Count; } }
    public bool IsReady { get; private set; }

    /// <summary>
    /// Each entry is one lock; an owner that adds twice must release twice, since Remove drops one
    /// entry.
    /// </summary>
    private List<MonoBehaviour> LockOwners = new List<MonoBehaviour>();

    protected override void Awake()
    {
        base.Awake();
        if (IsMarkedForDestroy)
        {
            return;
        }

        StartCoroutine(this.waitLoadingLocks());
    }
    private void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += this.SceneManager_sceneLoaded;
    }
    private void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= this.SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Stops a scene load that fires during an existing wait from starting a second wait coroutine.
    /// </summary>
    private bool isWaitingLock = false;
    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if (mode == UnityEngine.SceneManagement.LoadSceneMode.Additive)
        {
            return;
        }

        if (isWaitingLock)
            return;

        StartCoroutine(this.waitLoadingLocks());
    }

    public void SimulateSceneChange()
    {
        // Runs the same path as a real single-scene load of the active scene.
        this.SceneManager_sceneLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    public static void ForceLoadLevel(string sceneName, bool useLoadingScene)
    {
        MonoSingleton<WorldManager>.GetInstance.executeLoadLevel(sceneName, useLoadingScene, true);
    }

    public static void LoadLevel(string sceneName, bool useLoadingScene)
    {
        MonoSingleton<WorldManager>.GetInstance.executeLoadLevel(sceneName, useLoadingScene, false);
    }

    public static void LoadLevel(string sceneName)
    {
        LoadLevel(sceneName, false);
    }

    public void ForceNotReady()
    {
        WorldManager_Log("set NOT READY !");
        IsReady = false;
    }

    void SetReady()
    {
        WorldManager_Log("set READY !");
        IsReady = true;
    }

    void executeLoadLevel(string sceneName, bool useLoadingScene, bool forceLoading)
    {
        // A request made while not ready is refused with an error unless forced.
        if (MonoSingleton<WorldManager>.GetInstance.IsReady || forceLoading)
        {
            // Not ready from here on, so a second LoadLevel while this one waits on its locks is
            // rejected.
            this.ForceNotReady();
            StartCoroutine(this.loadLevel_IE(sceneName, useLoadingScene, forceLoading));
        }
        else
        {
            Debug.LogError("Trying to load a scene, but WorldManager is not ready : " + sceneName + "  next scene : " + NextScene);
        }
    }

    IEnumerator loadLevel_IE(string sceneName, bool useLoadingScene, bool forceLoading)
    {
        // An unforced load waits until all locks are gone.
        while (LoadingLockCount > 0 && !forceLoading)
        {
            // As in waitLoadingLocks, a destroyed owner's lock does not hold the load.
            this.LockOwners.RemoveAll(x => x == null);
            yield return null;
        }

        if (forceLoading)
        {
            // A forced load drops every lock without waiting.
            LockOwners.Clear();
        }

        NextScene = sceneName;
        MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName(sceneName);
        this.ForceNotReady();
        // Paired with RevertBGLoadingPriority at the end of the wait that follows the scene load.
        this.SetBGLoadingPriorityToHigh();
        if (OnStartWorldLoading != null)
        {
            OnStartWorldLoading();
        }

        // The transition finishes before LoadScene replaces the current scene.
        yield return MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(true);

        if (!useLoadingScene)
        {
            // The sceneLoaded event that follows starts waitLoadingLocks, which makes the manager
            // ready again.
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
            MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName(sceneName);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
            MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName("LoadingScene");
        }
    }

    IEnumerator waitLoadingLocks()
    {
        isWaitingLock = true;

        this.ForceNotReady();
        // One fixed update passes before the count is checked, so locks added by objects starting
        // in the new scene are counted.
        yield return new WaitForFixedUpdate();

        while (LoadingLockCount > 0)
        {
            this.LockOwners.RemoveAll(x => x == null);
            yield return null;
        }

        // The transition started here is not awaited before OnEndWorldLoading fires.
        if (!MonoSingleton<ScreenManager>.GetInstance.IsInTransition)
        {
            MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(false);
        }
        if (OnEndWorldLoading != null)
        {
            OnEndWorldLoading();
        }
        this.SetReady();
        isWaitingLock = false;
        this.RevertBGLoadingPriority();
        yield break;
    }
    /// <summary>
    /// Counts raise requests so the priority returns to Normal only after the last revert: two
    /// raises and one revert keep it High. The clamp at 0 covers the revert in the Awake wait,
    /// which has no matching raise.
    /// </summary>
    int _bgLoadingPriorityLock;
    public void SetBGLoadingPriorityToHigh()
    {
        _bgLoadingPriorityLock++;
        Application.backgroundLoadingPriority = ThreadPriority.High;
    }
    public void RevertBGLoadingPriority()
    {
        _bgLoadingPriorityLock = Mathf.Max(_bgLoadingPriorityLock - 1, 0);
        if (_bgLoadingPriorityLock <= 0)
        {
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
        }
    }
    public void AddLoadingLock(MonoBehaviour from)
    {
        if (from != null)
        {
            WorldManager_Log("add loading lock from : " + from.name);
            LockOwners.Add(from);
        }
    }

    public void ReleaseLoadingLock(MonoBehaviour from)
    {
        if (from != null)
        {
            WorldManager_Log("release loading lock from : " + from.name);
            LockOwners.Remove(from);
        }
    }

    public bool HasLoadingLock(MonoBehaviour from)
    {
        return HasLoadingLock(from, false);
    }

    public bool HasLoadingLock(MonoBehaviour from, bool exclusive)
    {
        // In exclusive mode, an empty list also returns true, because TrueForAll is true when
        // there are no elements.
        if (exclusive && LockOwners.TrueForAll((x) => x == from))
        {
            return true;
        }
        if (!exclusive && LockOwners.Contains(from))
        {
            return true;
        }
        return false;
    }

    void WorldManager_Log(string log)
    {
    }
}
