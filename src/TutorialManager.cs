using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps where the player is in the first-time tutorial. The step is kept both on the device
/// (PlayerPrefsHelper) and on the server (UserInfos.tutorial, from user/login).
/// </summary>
public class TutorialManager : SimpleSingleton<TutorialManager>
{
    /// <summary>
    /// The steps in play order; each SubTutorial_* runs while its step is the current one. SubTutorial_Gacha.SubTutorial_SetClear
    /// writes 5 (the step after GACHA), and the outro hands over to the last step, which finishes the tutorial.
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

    public APIGenericController APIController;

    // The device's step: SubTutorial_Gacha.SubTutorial_SetClear moves it directly.
    public TutorialSteps CurrentStep
    {
        get { return (TutorialSteps)PlayerPrefsHelper.GetTutorialStep(); }
    }

    public bool IsFinished
    {
        get { return CurrentStep >= TutorialSteps.Finished; }
    }

    /// <summary>
    /// After login: the further of the device's step and the server's becomes the current step,
    /// kept on the device, in the user's infos and on the server.
    /// </summary>
    public IEnumerator SyncTutorial()
    {
        int step = Mathf.Max(PlayerPrefsHelper.GetTutorialStep(), MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial);
        PlayerPrefsHelper.SetTutorialStep(step);
        // A step the server missed (the gacha's is kept only on the device, or a start ended before the request) is sent.
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial < step)
        {
            MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial = step;
            yield return APIController.LaunchRequest("user/tutorial", new Hashtable { { "tutorial", step } });
        }
    }

    /// <summary>
    /// Moves to the next step, kept on the device, in the user's infos and on the server.
    /// </summary>
    public Coroutine SetCurrentStepFinished()
    {
        int step = (int)CurrentStep + 1;
        PlayerPrefsHelper.SetTutorialStep(step);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial = step;
        return APIController.LaunchRequest("user/tutorial", new Hashtable { { "tutorial", step } });
    }

    /// <summary>
    /// Starts the loaded sub-tutorial whose step is the current one, if one is due and not running yet; the coroutine
    /// ends with that step. The first quest's battle (PostOpenStep) has no sub-tutorial: once its quest is won, its
    /// result, or a start after it, finishes that step first.
    /// </summary>
    public Coroutine TryLaunchNextTutorial()
    {
        return StartCoroutine(TryLaunchNextTutorial_IE());
    }

    private IEnumerator TryLaunchNextTutorial_IE()
    {
        if (CurrentStep == TutorialSteps.PostOpenStep && MonoSingleton<WebModelData>.GetInstance.UserInfos.quest.Exists(x => x.win_cnt > 0))
        {
            yield return SetCurrentStepFinished();
        }
        foreach (ATutorialController tutorial in FindObjectsOfType<ATutorialController>())
        {
            Coroutine coroutine = tutorial.TryStartTutorial();
            if (coroutine != null)
            {
                yield return coroutine;
                yield break;
            }
        }
    }
}
