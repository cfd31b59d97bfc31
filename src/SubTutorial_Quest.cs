/*
 * Leads the player from the portal through the quest category, main quest and solo start, then
 * support and deck selection, to starting the first quest, when the step is QuestSelection. Before
 * anything is shown, it puts a card into slot 1 of the current deck through SettingCharacterData,
 * which the gacha tutorial also calls with the card it just drew. Each screen's controller is
 * looked up only after the previous tap, and lists are polled until they have entries. On the deck
 * screen, the slot 1 character is drawn above the tutorial layer while the deck explanation plays.
 * The step is recorded as finished at the end, and no next tutorial is launched from this
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class SubTutorial_Quest : ATutorialController
{
    private static readonly List<TutorialDialog> IntroDialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_001",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
            NaviAnchor = TutorialDialog.NaviAnchors.Right,
        },
    };

    private static readonly List<TutorialDialog> DeckExplanation = new List<TutorialDialog>() 
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_006",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_007",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_008",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
    };

    private static readonly List<TutorialDialog> Dialogs = new List<TutorialDialog>()
    {
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_002",
            FrameAnchor = TutorialDialog.FrameAnchors.Top,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_003",
            FrameAnchor = TutorialDialog.FrameAnchors.Bottom,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_004",
            FrameAnchor = TutorialDialog.FrameAnchors.Bottom,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_005",
            FrameAnchor = TutorialDialog.FrameAnchors.Bottom,
        },
        new TutorialDialog()
        {
            ContentKey = "tutorial_quest_009",
            FrameAnchor = TutorialDialog.FrameAnchors.Center,
        },
    };

    public MainUI_Deck_APIController APIController;

    protected override bool ShouldStartTutorial()
    {
        return SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.QuestSelection;
    }

    protected override IEnumerator DoTutorial_IE()
    {
        // Called without an id, so the first owned card whose card_id is not the excluded value is
        // chosen.
        SettingCharacterData(APIController);

        yield return DisplayDialogs(IntroDialogs);

        MainUI_PortalController portalController = FindObjectOfType<MainUI_PortalController>();

        yield return DisplayTap(portalController.QuestButton,Dialogs[0]);
        {
            MainUI_QuestCategoryController questCategoryController = FindObjectOfType<MainUI_QuestCategoryController>();
            {
                yield return DisplayTap(questCategoryController.MainQuestButton, Dialogs[1]);
            }
        }
        {
            MainUI_QuestSelectionController questSelectionController = FindObjectOfType<MainUI_QuestSelectionController>();
            // Quests arrive after the screen opens; the first one becomes the tap target.
            while (questSelectionController.CurrentQuests.Count <= 0)
            {
                yield return null;
            }
            yield return DisplayTap(questSelectionController.CurrentQuests[0].transform, Dialogs[2]);
        }
        {
            MainUI_QuestConfirmationController questConfirmationController = FindObjectOfType<MainUI_QuestConfirmationController>();

            yield return DisplayTap(questConfirmationController.SoloButton.transform);
        }
        {
            MainUI_SupportSelectionController supportSelectionController = FindObjectOfType<MainUI_SupportSelectionController>();
            // Scrolling is turned off while the first support is highlighted and turned back on
            // after the tap.
            supportSelectionController.ScrollRect.enabled = false;
            // The loading icon covers both the wait for the request and the wait for the list to
            // fill, and is closed before the highlight.
            DialogManager.OpenDialog_LoadingIcon();
            while (supportSelectionController.IsProcessingRequest)
            {
                yield return null;
            }
            while (supportSelectionController.Supports.Count <= 0)
            {
                yield return null;
            }
            DialogManager.CloseDialog_LoadingIcon();
            yield return DisplayTap(supportSelectionController.Supports[0].transform, Dialogs[3]);
            supportSelectionController.ScrollRect.enabled = true;
        }
        {
            MainUI_DeckSelectionController deckSelectionController = FindObjectOfType<MainUI_DeckSelectionController>();


            {
                // Index 1 is the slot that SettingCharacterData writes into.
                MainUI_Deck_CharacterEntry charEntry = deckSelectionController.DeckEntries[0].Characters[1];

                {
                    // Overriding sorting on this entry's canvas, on the Tutorial layer with its
                    // order raised by one, draws the character over the tutorial overlay.
                    Canvas charCanvas = charEntry.gameObject.AddMissingComponent<Canvas>();
                    charCanvas.overrideSorting = true;
                    charCanvas.SetCanvasLayer(CanvasExtensions.SortingLayerTypes.Tutorial);
                    charCanvas.sortingOrder += 1;

                    // The model is moved to a local z of -750 during the explanation and set back
                    // to zero afterwards.
                    charEntry.ModelHolder.localPosition = Vector3.forward * -750;
                    yield return DisplayDialogs(DeckExplanation);
                    charCanvas.overrideSorting = false;
                }
                charEntry.ModelHolder.localPosition = Vector3.zero;
            }

            // The final tap starts the quest, after which the step is recorded as finished.
            yield return DisplayTap(deckSelectionController.StartButton.transform, Dialogs[4]);
        }

        yield return SimpleSingleton<TutorialManager>.GetInstance.SetCurrentStepFinished();
        yield break;
    }

    /// <summary>
    /// Puts a card into slot 1 of the current deck and sends it through DoSaveDeckAPI. An id of 0
    /// means choose one: the first owned card whose card_id is not 10010020 is used, and if there
    /// is none it logs and returns without saving. For example, with id 0 and owned cards
    /// [10010020, X], the id of X is chosen.
    /// </summary>
    public static void SettingCharacterData(MainUI_Deck_APIController apiController, int id = 0)
    {
        UserDeck deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck;
        
        if (id == 0)
        {
            List<UserCard> userCards = MonoSingleton<WebModelData>.GetInstance.UserInfos.card;
            UserCard userCard = userCards.Find(x => x.card_id != 10010020);
            if (userCard == null)
            {
                Debug.LogError("No Cards");
                return;
            }
            id = userCard.id;
        }
        // If slot 1 already holds this card, nothing is sent.
        if (deck.DeckCharacters.Count >= 2 && deck.DeckCharacters[1].user_card_id == id)
        {
            return; 
        }
        // Only decks with at least two characters have a slot 1 to overwrite.
        if (deck.DeckCharacters.Count >= 2)
        {
            deck.DeckCharacters[1].user_card_id = id;
        }
        else
        {
            Debug.LogError("Invalid deck character count !");
        }
        apiController.DoSaveDeckAPI(deck);
    }
}
