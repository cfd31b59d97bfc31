/*
 * Runs the screen for evolving the card or gadget held in WebModelData.CurrentEvolutionBase.
 * Activation shows the base object's details, marks it red when it is not at max level, and builds
 * one pooled entry for each non-null evolution recipe from master data. When the scroll rect
 * changes subdivision, the chosen entry becomes current and the evolve button is enabled only if
 * that entry can evolve. A confirmed tap runs a coroutine that calls the API controller, then
 * plays the animation, shows the result's details and steps back. Detail-dialog status handlers
 * are added in OnMenuActivate and removed in OnMenuDeactivate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Models;

public class MainUI_EvolutionController : AUIMenuEventListener
{
    public GameObject LevelNotEnoughContainer;
    public UIObjectDetails CardDetails;
    
    public Button EvolveButton;

    public MainUI_EvolutionEntry EvolutionEntryPrefab;
    public Transform Holder;
    public UIScrollRectSubDivision ScrollRect;

    public MainUI_Evolution_ObjectMaterialMenu MaterialSelectionMenu;

    public MainUI_Evolution_APIController APIController;

	public Text BaseCardLevelStaticText;
	public Text BaseCardLevelText;
    public Image luck_icon;
    public Color _change_color = Color.white;

    public GameObject header_holder;
    public GameObject fudda_holder;

    public Sprite scene_title;


    /// <summary>
    /// Entries are reused across refreshes; DeactivateAll hides the previous set instead of
    /// destroying it.
    /// </summary>
    PoolSystem<MainUI_EvolutionEntry> evolutionPool = new PoolSystem<MainUI_EvolutionEntry>();
	/// <summary>
	/// Holds only the entries built in the last refresh, in recipe order. The scroll subdivision
	/// index is used directly as an index into this list.
	/// </summary>
	List<MainUI_EvolutionEntry> CurrentEvolutions = new List<MainUI_EvolutionEntry>();
	
	/// <summary>
	/// Set by onChangeCurrentEvolution and may point past the end of CurrentEvolutions, so readers
	/// compare it with Count first.
	/// </summary>
	int CurrentEvolutionIndex;
    // Use this for initialization
    void Awake ()
    {
        // The pool starts with one entry parented to Holder. The scroll event is subscribed once
        // here, not on each activation.
        evolutionPool.GeneratePoolFromPrefab(EvolutionEntryPrefab, 1, Holder);
        ScrollRect.OnChangeCurrSubDivision += onChangeCurrentEvolution;
    }
    
    public override Coroutine Initialize()
    {
		// Initialize_IE only waits one frame.
		return StartCoroutine( Initialize_IE() );
    }
    
    IEnumerator Initialize_IE()
    {
        yield return null;
    }

    void onChangeCurrentEvolution(int newIndex)
    {
        CurrentEvolutionIndex = newIndex;
        
        // An index past the end, such as 0 when no recipes exist, disables the button instead of
        // throwing.
        if (CurrentEvolutionIndex < CurrentEvolutions.Count)
        {
            EvolveButton.interactable = CurrentEvolutions[CurrentEvolutionIndex].CanEvolve();
        }
        else
        {
            EvolveButton.interactable = false;
        }
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        // Records that this menu took the background parts, so OnMenuDeactivate knows to return
        // them.
        m_UseBG = true;
        SimpleSingleton<MainSceneBGController>.GetInstance.SetHeaderParents(header_holder.transform, true, scene_title);
        SimpleSingleton<MainSceneBGController>.GetInstance.SetFuddaParents(fudda_holder.transform);

        MaterialSelectionMenu.Reset();
        
        if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
        {
            // Any type other than Card is cast to UserGadget here. RefreshEntries, in contrast,
            // checks for Gadget explicitly.
            if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                if (luck_icon != null)
                {
                    luck_icon.enabled = true;
                }
                CardDetails.Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as UserCard, false);
            }
            else
            {
                if (luck_icon != null)
                {
                    luck_icon.enabled = false;
                }
                CardDetails.Initialize(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as UserGadget);
            }

			// When the base is below max level, both level texts turn red and the level-not-enough
			// container is shown; at max level they are white and the container is hidden.
			BaseCardLevelStaticText.color = !MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel ? Color.red : Color.white;
			BaseCardLevelText.color = !MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel ? Color.red : Color.white;
			LevelNotEnoughContainer.SetActiveSafe( !MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.IsMaxLevel );
        }
        else
        {
            CardDetails.Clear();
        }
        
        // Runs even with no base object, giving an empty list and a disabled evolve button.
        RefreshEntries();

        MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
        MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;
    }

    public override void OnMenuDeactivate()
    {
        // Unsubscribes only when a DialogManager instance exists.
        if (ASingleton<DialogManager>.HasInstance())
        {
            MonoSingleton<DialogManager>.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
            MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
        }

        // Scene parts are returned only if OnMenuActivate claimed them.
        if (m_UseBG)
        {
            SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts();
        }
        m_UseBG = false;

        base.OnMenuDeactivate();
    }

    void onChangeCardStatus(UICardEntry cardEntry)
    {
        if( cardEntry != null && cardEntry.Card != null)
        {
            // Only a card that is now favorite makes the current entry rerun its auto selection.
            // The Count check guards an out-of-range index.
            if(cardEntry.Card.IsFavorite && CurrentEvolutions != null && CurrentEvolutions.Count > CurrentEvolutionIndex)
            {
                CurrentEvolutions[CurrentEvolutionIndex].RefreshAutoSelect();    
            }
        }

        // The material menu closes on any status change, including a null entry.
        if(MaterialSelectionMenu != null)
        {
            MaterialSelectionMenu.OnTap_CloseMenu();
        }
    }
    
    void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
    {
        // Same rule as the card handler: a favorite gadget refreshes the current entry's auto
        // selection.
        if (gadgetEntry != null && gadgetEntry.Gadget != null && gadgetEntry.Gadget.IsFavorite && CurrentEvolutions != null && CurrentEvolutions.Count > CurrentEvolutionIndex)
        {
            CurrentEvolutions[CurrentEvolutionIndex].RefreshAutoSelect();
        }

        MaterialSelectionMenu.OnTap_CloseMenu();
    }
    
    public void RefreshEntries()
    {
        // Clearing first keeps entries from a previous base object out of the new list.
        CurrentEvolutions.Clear();
        evolutionPool.DeactivateAll();
        
        // Stays empty when there is no base object or the type is neither Card nor Gadget, so the
        // loop below adds nothing.
        List<IMasterData_ObjectEvolution> evolutions = new List<IMasterData_ObjectEvolution>();
        
        if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
        {
            if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                int cardID = (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as UserCard).card_id;
                evolutions = MonoSingleton<WebModelData>.GetInstance.MasterData.CardEvolutions.GetCardEvolutionsForCardIDAsItem(cardID);
            }
            else if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                int gadgetID = (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase as UserGadget).gadget_id;
                evolutions = MonoSingleton<WebModelData>.GetInstance.MasterData.GadgetEvolutions.GetGadgetEvolutionsForGadgetIDAsItem(gadgetID);
            }
        }
        
        for (int i = 0; i < evolutions.Count; i++)
        {
			// Null recipes are skipped, so list positions can shift. For example, recipes [A,
			// null, B] give entries [A, B], and subdivision 1 selects B.
			if( evolutions[i] != null )
			{
				MainUI_EvolutionEntry newEntry = evolutionPool.Get();
        
	            // The back-reference is assigned before Initialize runs.
	            newEntry.EvolutionController = this;
	            newEntry.Initialize(evolutions[i]);
	            newEntry.gameObject.SetActive(true);

                // Colors the entry's parameter text with _change_color, relative to the base
                // object.
                newEntry.CardDetails.ChangeParameterTextColor(_change_color, MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase);
                CurrentEvolutions.Add(newEntry);
			}
        }
        
        // Scrolls back to the top and applies index 0 directly, so the button state matches the
        // first entry right away.
        ScrollRect.WarpToTop();
        onChangeCurrentEvolution(0);
    }

    public override void OnRemoveFromHistory()
    {
        if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase != null)
        {
            // Clears the shared base so the next visit starts without one. The pooled entries are
            // reset but stay in the pool.
            MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase = null;
        }
        
        for (int i = 0; i < CurrentEvolutions.Count; i++)
        {
            CurrentEvolutions[i].Reset();
        }
        
        CurrentEvolutions.Clear();
    }

    public void OnTap_Evolution()
    {
        // Checks CanEvolve again at tap time, since the button state may be out of date.
        if (CurrentEvolutions[CurrentEvolutionIndex].CanEvolve())
        {
            string ConfirmButtonText = Localization.Get("CardCombineSelection_Button_Confirm");
            string ConfirmWindowSubTitle = Localization.Get("CardEvolution_Confirm_Content");
            
            // StartEvolution runs only when the dialog is confirmed; declining does nothing.
            DialogManager.OpenDialog_YESNO(ConfirmButtonText, ConfirmWindowSubTitle, StartEvolution, null);
        }
    }

    void StartEvolution()
    {
        StartCoroutine(DoEvolution_IE());
    }
    
    IEnumerator DoEvolution_IE()
    {
        // Waits for the API coroutine, passing the current entry's recipe and the cards and
        // gadgets selected in it.
        yield return APIController.DoAPI(MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase, 
                                         CurrentEvolutions[CurrentEvolutionIndex].CardEvolution, 
                                         CurrentEvolutions[CurrentEvolutionIndex].SelectedUserCards,
                                         CurrentEvolutions[CurrentEvolutionIndex].SelectedUserGadgets);
        
        // If the call fails, the coroutine ends and the menu stays open.
        if (APIController.Succeeded)
        {
            IUserObject resultObject = null;
            
            // The result is looked up in UserInfos by the base object's id after the API call.
            if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                resultObject = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCardForID( MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.id );
            }
            else if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                resultObject = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserGadgetForID( MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.id );
            }
            
            // Waits for the animation menu to open, then polls below until it closes.
            yield return MainUI_CombineEvolAnimationController.OpenEvolution( MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase, resultObject);
            
            //wait until the the animation has finished
            while (MonoSingleton<UIMenuManager>.GetInstance.IsMenuOpen( UIMenuDefinitions.Menu.CombineEvolAnimation ))
            {
                yield return null;
            }
            
            if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                UserCard newCard = resultObject as UserCard;
                // Opens the evolved card's details, then polls until that dialog has loaded and
                // closed.
                DialogManager.OpenDialog_CardDetails(newCard, true, true);
                // The waits after the details dialogs wait for the details dialog to load and close.
                while (MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsLoading || MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen)
                {
                    yield return null;
                }
                
                int charaID = newCard.Card.character_id;
                // The voice plays only after the details dialog has closed.
                UISoundHelper.VoicePlay(charaID, 11);
            }
            else if (MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                 UserGadget newGadget = resultObject as UserGadget;
                // Gadgets follow the same open-and-wait pattern but play no voice.
                DialogManager.OpenDialog_GadgetDetails(newGadget, true, true);
                while (MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsLoading || MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsOpen)
                {
                    yield return null;
                }
            }
            
            // Leaves the evolution menu only after the details dialog is closed.
            MonoSingleton<UIMenuManager>.GetInstance.Back();
        }
    }
}
