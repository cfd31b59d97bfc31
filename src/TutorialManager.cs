using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps where the player is in the first-time tutorial. The step is kept both on the device
/// (PlayerPrefsHelper) and on the server (UserInfos.tutorial, from user/login).
/// </summary>
public class TutorialManager : SimpleSingleton<TutorialManager>
{
    /// <summary>
    /// The steps in play order; each SubTutorial_* runs while its step is the current one.
    /// </summary>
    public enum TutorialSteps
    {
        Intro = 0,
        QuestSelection = 1,
        // The first quest's battle: past the opening, the end-of-tutorial bundles are fetched too.
        PostOpenStep = 2,
        DeckEdit = 3,
        GACHA = 4,
        Outro = 5,
        RefreshLoginBonus = 6,
        Finished = 7,
    }

    public TutorialSteps CurrentStep { get; private set; }

    public bool IsFinished
    {
        get { return CurrentStep >= TutorialSteps.Finished; }
    }

    /// <summary>
    /// After login: the further of the device's step and the server's becomes the current step,
    /// kept on the device and in the user's infos.
    /// </summary>
    public IEnumerator SyncTutorial()
    {
        int step = Mathf.Max(PlayerPrefsHelper.GetTutorialStep(), MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial);
        PlayerPrefsHelper.SetTutorialStep(step);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial = step;
        CurrentStep = (TutorialSteps)step;
        yield break;
    }

    /// <summary>
    /// Starts the sub-tutorial of the current step, if one is due; none is yet.
    /// </summary>
    public Coroutine TryLaunchNextTutorial()
    {
        return null;
    }
}
