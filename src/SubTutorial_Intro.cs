/*
 * Opens the tutorial with an intro dialog and a yes/no question when the step is Intro. The
 * question repeats until the player answers yes. OnYES and OnNO, passed as button callbacks, set
 * the answered and isReady flags that the coroutine polls each frame. After a yes it plays the
 * outro dialogs, records the step as finished and asks the manager for the next tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class SubTutorial_Intro : ATutorialController
{
    private static readonly List<TutorialDialog> IntroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_001",
        },
    };

    private static readonly List<TutorialDialog> QuestionDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_002",
        },
    };

    private static readonly List<TutorialDialog> NotReadyDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_002_01",
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
    };

    private static readonly List<TutorialDialog> OutroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_002_02",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_003",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_004",
            DisplayIcon = true,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_intro_005",
        },
    };

    /// <summary>
    /// Reset before each question and set by either callback, which ends the per-frame wait.
    /// </summary>
    private bool answered = false;
    /// <summary>
    /// Set only by OnYES, and ends the question loop.
    /// </summary>
    private bool isReady = false;

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Intro;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        yield return DisplayDialogs(IntroDialogs);

        // Left on screen while the answer buttons are shown.
        DisplayDialog(QuestionDialogs[0]);

        while (!isReady)
        {
            answered = false;
            SimpleSingleton<TutorialUIController>.GetInstance.DisplayAnswerButtons(Localization.Get("tutorial_intro_002_answerYES"), Localization.Get("tutorial_intro_002_answerNO"), OnYES, OnNO);
            while (!answered)
            {
                yield return null;
            }
            if (!isReady)
            {
                // A no answer hides the question, pauses 0.2 seconds and shows the not-ready line,
                // which stays up while the buttons are offered again.
                HideDialog();
                yield return new WaitForSeconds(0.2f);
                DisplayDialog(NotReadyDialogs[0]);
            }
        }

        yield return DisplayDialogs(OutroDialogs);

        yield return SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();
        
        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
        yield break;
    }

    /// <summary>
    /// Sets both flags, so the inner wait and the outer loop end together.
    /// </summary>
    private void OnYES()
    {
        answered = true;
        isReady = true;
    }

    /// <summary>
    /// Only ends the wait; isReady stays false, so the question is asked again.
    /// </summary>
    private void OnNO()
    {
        answered = true;
    }
}
