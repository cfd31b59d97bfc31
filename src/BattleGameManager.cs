/*
 * Holds the battle's player input mode and drives leaving the battle. The mode is read from and
 * written back to PlayerPrefsHelper, cycled in a loop, and announced through
 * OnSwitchPlayerInputType. ExitGame runs once: it disconnects, clears the save, waits for the
 * world manager to be ready and loads a scene chosen by the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleGameManager : SimpleSingleton<BattleGameManager>
{
    public enum PlayerInputTypes
    {
        BEGIN = 0,
        Manual = 1,
        SemiAuto = 2,
        Auto = 3,
        END = 4,
    }

    public event System.Action<PlayerInputTypes> OnSwitchPlayerInputType;

    public bool IsExiting { get; private set; }

    public bool AllowInputSwitch = true;

    public PlayerInputTypes CurrentInputType = PlayerInputTypes.Manual;

    protected override void Awake()
    {
        base.Awake();

        // An unfinished tutorial forces Manual. Because SetInputType stores the mode, this also
        // overwrites the saved preference.
        int inputMode = PlayerPrefsHelper.GetBattleInputMode();
        if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
        {
            inputMode = (int)PlayerInputTypes.Manual;
        }

        SetInputType(inputMode);
        InputManager.AllowMultiTouch(true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        InputManager.AllowMultiTouch(false);
    }

    private void SetInputType(int newType)
    {
        // BEGIN and END are bounds only, so any value at or outside them becomes Manual. This
        // makes the cycle wrap: Auto (3) + 1 = 4 = END, which gives Manual.
        if (newType > (int)PlayerInputTypes.BEGIN && newType < (int)PlayerInputTypes.END)
        {
            CurrentInputType = (PlayerInputTypes)newType;
        }
        else
        {
            CurrentInputType = PlayerInputTypes.Manual;
        }

        PlayerPrefsHelper.SetBattleInputMode((int)CurrentInputType);

        // Subscribers are notified even when the type did not change.
        if (OnSwitchPlayerInputType != null)
        {
            OnSwitchPlayerInputType(CurrentInputType);
        }
    }

    public void SwitchToNextInputType()
    {
        if (!AllowInputSwitch)
        {
            return;
        }

        int newType = (int)CurrentInputType + 1;
        SetInputType(newType);
    }

    public Coroutine ExitGame(BattlePhaseManager.Results result)
    {
        if (!IsExiting)
        {
            // ExitGame_IE sets IsExiting before its first yield, and StartCoroutine runs it that
            // far immediately, so later calls return null.
            return StartCoroutine(ExitGame_IE(result));
        }
        return null;
    }

    private IEnumerator ExitGame_IE(BattlePhaseManager.Results result)
    {
        IsExiting = true;

        // Network disconnection.
        yield return NetworkManager.FullDisconnect();

        // Saved data clean-up.
        SimpleSingleton<SaveManager>.GetInstance.ClearSave();

        // Set next scene.
        string nextScene = "RefreshAPIScene";
        // Only a win leads to the result scene. Every other result, cancellations included, goes
        // to RefreshAPIScene.
        if (result == BattlePhaseManager.Results.Win)
        {
            nextScene = "BattleResultScene";
        }

        while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
        {
            yield return null;
        }

        // Exit out to next scene
        WorldManager.LoadLevel(nextScene, true);
    }
}
