/*
 * Walks the player through attaching sub cards to the main character of the first deck. The
 * coroutine highlights, in order, the portal character button, the deck edit button, and then each
 * empty sub card slot to be taught. For each slot it waits for the object selection menu to load
 * and its gadget inventory to refresh, then points at the first unlocked gadget and the confirm
 * button. How many slots are taught depends on the gadgets already attached and on how many sub
 * cards the character's level allows. It then records the step as finished, plays closing dialogs
 * and asks the tutorial manager to launch the next tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class SubTutorial_DeckEdit : ATutorialController
{
    /// <summary>
    /// Index 0 is shown with the character button tap and index 1 with the first gadget tap.
    /// </summary>
    private static readonly List<TutorialDialog> Dialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_deckedit_001",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_deckedit_002",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
        },
    };

    /// <summary>
    /// Shown once, before the second slot is taught, and only when the level allows two or more sub
    /// cards.
    /// </summary>
    private static readonly List<TutorialDialog> SecondSubCardDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_deckedit_003",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
        },
    };

    /// <summary>
    /// Closing lines, played after the step has been recorded as finished.
    /// </summary>
    private static readonly List<TutorialDialog> OutroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_deckedit_004",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_deckedit_005",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
    };

    protected override bool ShouldStartTutorial()
    {
        // Each subtutorial compares the shared manager step against its own value, so this one
        // runs only at DeckEdit.
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.DeckEdit;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        MainUI_PortalController portalController = FindObjectOfType<MainUI_PortalController>();

        // Each DisplayTap is yielded, so the coroutine resumes only after it finishes, and only
        // then looks up the next screen's controller.
        yield return DisplayTap(portalController.CharacterButton, Dialogs[0]);
        {
            MainUI_CardMenuController cardController = FindObjectOfType<MainUI_CardMenuController>();
            yield return DisplayTap(cardController.DeckEditButton.transform);
        }
        {
            MainUI_DeckEditionController deckEditionController = FindObjectOfType<MainUI_DeckEditionController>();

            {
                MainUI_Deck_CharacterEntry charEntry = deckEditionController.DeckEntries[0].Characters[0]; // 0はメインカード

                {
                    // Looked up by the main card's character_id so that its
                    // CharacterLevel.sub_card_num gives how many sub card slots the level allows.
                    UserCharacter character = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(charEntry.UserDeckCharacter.MainCard.Card.character_id);
                    // The first slot is taught only when no gadget is attached yet and at least
                    // one sub card is allowed. For example, with 0 gadgets and sub_card_num 2,
                    // both this block and the next one run.
                    if (((deckEditionController.DeckEntries[0].Characters[0].UserDeckCharacter.Gadgets.Count == 0) && (character.CharacterLevel.sub_card_num > 0)))
                    {
                        yield return DisplayTap(charEntry.SubCardEntryHolders[0]);
                        // Polls once per frame until the selection menu is loaded, because
                        // FindObjectOfType below needs that menu in the scene.
                        while (MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection) == null)
                        {
                            yield return null;
                        }

                        MainUI_Deck_ObjectSelectionController cardSelectionController = FindObjectOfType<MainUI_Deck_ObjectSelectionController>();

                        // Waits for the refresh so that gadgetEntries holds current entries before
                        // it is searched.
                        while (!cardSelectionController.GadgetInventory.IsRefreshed)
                        {
                            yield return null;
                        }
                        {
                            // A lockMask of 0 selects the first entry that has no lock bits set.
                            UIGadgetEntry freeEntry = cardSelectionController.GadgetInventory.gadgetEntries.Find(x => x.lockMask == 0);
                            yield return DisplayTap(freeEntry.transform, Dialogs[1]);
                        }
                        yield return DisplayTap(cardSelectionController.ObjectConfirmation.ConfirmButton.transform);
                    }
                    // Gadgets.Count is read fresh here, so a single attached gadget still passes
                    // the <= 1 test. With two or more gadgets already attached, this block is
                    // skipped.
                    if (((deckEditionController.DeckEntries[0].Characters[0].UserDeckCharacter.Gadgets.Count <= 1) && (character.CharacterLevel.sub_card_num > 1)))
                    {
                        yield return DisplayDialogs(SecondSubCardDialogs);

                        yield return DisplayTap(charEntry.SubCardEntryHolders[1]); // 一つ目のサブカードを付けてあるはずだから

                        // This is the same wait as for the first slot: first the menu load, then
                        // the inventory refresh, before searching for an unlocked gadget.
                        while (MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection) == null)
                        {
                            yield return null;
                        }

                        MainUI_Deck_ObjectSelectionController cardSelectionController = FindObjectOfType<MainUI_Deck_ObjectSelectionController>();

                        while (!cardSelectionController.GadgetInventory.IsRefreshed)
                        {
                            yield return null;
                        }
                        {
                            UIGadgetEntry freeEntry = cardSelectionController.GadgetInventory.gadgetEntries.Find(x => x.lockMask == 0);
                            yield return DisplayTap(freeEntry.transform);
                        }
                        yield return DisplayTap(cardSelectionController.ObjectConfirmation.ConfirmButton.transform);
                    }
                }
            }
        }

        // Waited on until it completes, before the outro dialogs are shown.
        yield return SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();

        yield return DisplayDialogs(OutroDialogs);

        // Hands control to whichever tutorial the manager selects next.
        SimpleSingleton<TutorialManager>.GetInstance.TryLaunchNextTutorial();
        yield break;
    }
}
