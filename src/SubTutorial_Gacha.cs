/*
 * Guides the player through a first gacha draw when the tutorial step is GACHA. The coroutine
 * points at the portal gacha button and waits for the gacha list to fill and the menu to become
 * active. It then scrolls to the entry whose gacha_id matches the TutorialGachaID config and has
 * the player tap its first button and then the YES button of the confirmation dialog. After the
 * draw runs and the result menu closes, the first newly drawn card, if any, goes into deck slot 1
 * through SubTutorial_Quest.SettingCharacterData. A static helper lets other code move the stored
 * step from GACHA to Outro.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class SubTutorial_Gacha : ATutorialController
{
    private static readonly List<TutorialDialog> IntroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_gacha_001",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_gacha_002",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
    };

    private static readonly List<TutorialDialog> OutroDialogs = new List<TutorialDialog>() 
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_gacha_003",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
    };

    /// <summary>
    /// Set on the component and used only to save the deck after a new card has been drawn.
    /// </summary>
    public MainUI_Deck_APIController APIController;

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.GACHA;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        MainUI_PortalController portalController = FindObjectOfType<MainUI_PortalController>();

        // Shown without yielding so the dialog stays up while the tap is awaited, then hidden by
        // hand afterwards.
        DisplayDialog(IntroDialogs[0]);
        yield return DisplayTap(portalController.GachaButton);
        HideDialog();

        {
            MainUI_GachaController gachaController = FindObjectOfType<MainUI_GachaController>();

            // Entries are filled after the menu opens, so the Find below needs them to be present.
            while (gachaController.GachaEntries.Count == 0)
            {
                yield return null;
            }
            // Falls back to -1 when the config holds no value for the key.
            int tutorialGachaID = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.TutorialGachaID, -1);

            {
                MainUI_GachaEntry gachaEntry = gachaController.GachaEntries.Find(x => x.Gacha.gacha_id == tutorialGachaID);

                // Scrolling waits until the gacha menu is active.
                while (!gachaController.IsMenuActive)
                {
                    yield return null;
                }
                gachaController.ScrollToGacha(gachaEntry);

                DisplayDialog(IntroDialogs[1]);

                yield return DisplayTap(gachaEntry.Buttons[0].transform);
            }
            HideDialog();
            
            yield return DisplayTap(MonoSingleton<DialogManager>.GetInstance.YESNOController.YESButton.transform);
            yield return null;
            // Polled each frame until the draw has finished executing.
            while (gachaController.IsExecutingGacha)
            {
                yield return null;
            }

            {
                MainUI_GachaResultController gachaResultController = FindObjectOfType<MainUI_GachaResultController>();

                // Waits for the player to close the result screen before the deck is touched.
                while (gachaResultController.IsMenuActive)
                {
                    yield return null;
                }
            }
            // Only the first new card is used. With no new cards the deck is left as it was.
            if (gachaController.APIController.NewCards.Count > 0)
            {
                UserCard userCard = gachaController.APIController.NewCards[0];
                SubTutorial_Quest.SettingCharacterData(APIController, userCard.id);
            }
        }

        yield return DisplayDialogs(OutroDialogs);

        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
        yield break;
    }

    /// <summary>
    /// Jumps the stored step straight to Outro, both in PlayerPrefs and in the in-memory user info,
    /// but only when the current step is GACHA. At any other step both are left unchanged.
    /// </summary>
    public static void SubTutorial_SetClear()
    {
        if (SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.GACHA)
        {
            int tutorialStep = (int)TutorialManager.TutorialSteps.Outro;
            PlayerPrefsHelper.SetTutorialStep(tutorialStep);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial = tutorialStep;
        }
    }
}
