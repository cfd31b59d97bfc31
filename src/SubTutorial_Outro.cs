/*
 * Closes the tutorial when the step is Outro. After the intro dialogs it opens the user name
 * change window and reopens it until the change callback reports success. It then asks a yes/no
 * question that repeats until the answer is yes. Callbacks set isNameChanged, answered and
 * isReady, and the coroutine polls them each frame. It finishes by recording the step, asking the
 * manager for the next tutorial and loading the AssetBundleScene level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubTutorial_Outro : ATutorialController
{
    private static readonly List<TutorialDialog> IntroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_001",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_002",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_003",
        },
    };

    private static readonly List<TutorialDialog> AfterRenameDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_004",
        },
    };

    private static readonly List<TutorialDialog> QuestionDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_005",
        },
    };

    private static readonly List<TutorialDialog> NotReadyDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_005_02",
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
    };

    private static readonly List<TutorialDialog> OutroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_005_01",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_006",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_007",
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_outro_008",
        },
    };

    private bool answered = false;
    private bool isReady = false;
    /// <summary>
    /// Set only by OnNameChangeSuccess; the rename loop runs until it is true.
    /// </summary>
    private bool isNameChanged = false;

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.Outro;
    }

    /// <summary>
    /// Passed as the success callback when the name change window is opened.
    /// </summary>
    private void OnNameChangeSuccess()
    {
        isNameChanged = true;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        yield return DisplayDialogs(IntroDialogs);

        // If the window closes without a successful rename, the flag is still false and the window
        // opens again.
        while (!isNameChanged)
        {
            yield return MainUI_UserNameChangeController.OpenNameChangeWindow(OnNameChangeSuccess, false);

            // Looked up after the open coroutine has finished, then polled each frame until the
            // window is no longer active.
            MainUI_UserNameChangeController nameChangeController = FindObjectOfType<MainUI_UserNameChangeController>();
            while (nameChangeController.IsMenuActive)
            {
                yield return null;
            }
        }

        yield return DisplayDialogs(AfterRenameDialogs);

        DisplayDialog(QuestionDialogs[0]);

        // This is the same question loop as in the intro: a no answer shows the not-ready line
        // after a 0.2 second pause, and the buttons come back.
        while (!isReady)
        {
            answered = false;
            SimpleSingleton<TutorialUIController>.GetInstance.DisplayAnswerButtons(Localization.Get("tutorial_outro_005_answerYES"), Localization.Get("tutorial_outro_005_answerNO"), OnYES, OnNO);
            while (!answered)
            {
                yield return null;
            }
            if (!isReady)
            {
                HideDialog();
                yield return new WaitForSeconds(0.2f);
                DisplayDialog(NotReadyDialogs[0]);
            }
        }

        yield return DisplayDialogs(OutroDialogs);

        yield return SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();

        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();

        // Loaded last, after the finished step has been recorded and the next tutorial requested.
        WorldManager.LoadLevel("AssetBundleScene");

        yield break;
    }

    /// <summary>
    /// Sets both flags, so the answer wait and the question loop end together.
    /// </summary>
    private void OnYES()
    {
        answered = true;
        isReady = true;
    }

    /// <summary>
    /// Only ends the answer wait; the question is asked again.
    /// </summary>
    private void OnNO()
    {
        answered = true;
    }
}
