/*
 * Shows the user's decks as pages of a subdivided scroll view and handles editing them. Initialize
 * creates one deck entry per user deck over several frames, then syncs the scroll position with
 * CurrentDeckIndex. Page changes write the clamped index back and update the support toggle.
 * Tapping a card frame records the target deck, character and slot and opens the shared object
 * selection menu. The confirm handlers apply the chosen card or gadget to the deck model, save it
 * through APIController and go back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_DeckController : AUIMenuEventListener
{
	public MainUI_Deck_APIController	APIController;
	public CustomToggle					DeckSupportToggle;
	public MainUI_Deck_DeckEntry		DeckEntryPrefab;
	public Transform					Holder;
	public UIScrollRectSubDivision		ScrollRectController;
	public Text					_text_msg;

	UIMenu						cardSelectionMenu;
	MainUI_Deck_ObjectSelectionController cardSelectionController;

	/// <summary>
	/// Targets of the current edit, set by OnTap_CardFrame and read by the selection handlers after
	/// the user confirms.
	/// </summary>
	MainUI_Deck_DeckEntry 		targetDeck;
	MainUI_Deck_CharacterEntry	targetCharacter;
	bool						isTargetMainCharacter;

	/// <summary>
	/// A value equal to MainSlotIndex means the main card frame; any other value is used as the
	/// gadget slot index.
	/// </summary>
	int							targetCardSlotIndex = -1;
	public const int			MainSlotIndex = -1;

	public List<MainUI_Deck_DeckEntry> DeckEntries = new List<MainUI_Deck_DeckEntry>();

	protected virtual void Awake()
	{
		ScrollRectController.OnChangeCurrSubDivision += onChangeCurrSubDivision;

		if( _text_msg != null ) _text_msg.text = string.Empty;
	}

	public override UnityEngine.Coroutine Initialize()
	{
		return StartCoroutine(createDeckEntries());
	}

	void OnMenu_FocusChange (bool focus)
	{
		for (int i = 0; i < DeckEntries.Count; ++i) {
			DeckEntries [i].OnMenu_FocusChange (focus);
		}
	}

	public override void OnGainFocus ()
	{
		base.OnGainFocus ();
		OnMenu_FocusChange (true);
	}

	public override void OnLoseFocus ()
	{
		base.OnLoseFocus ();
		OnMenu_FocusChange (false);
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		refreshCurrSubDivision();		
	}

	/// <summary>
	/// Never below 1, so the clamp range 0..max-1 is never empty even when max_deck_num is 0.
	/// </summary>
	int getMaxDeckCount()
	{
		return Mathf.Max(MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.max_deck_num, 1);
	}
		
	void onChangeCurrSubDivision(int newSubdivision)
	{
		// The upper bound is the last deck of max_deck_num (at least 1), so index 2 when max is 3.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeckIndex = Mathf.Clamp(newSubdivision, 0, getMaxDeckCount() - 1);
		refreshSupportToggle();
	}
	
	void refreshSupportToggle()
	{
		// The toggle is on only when the current deck is the support deck, with the Main_Deck
		// label shown beside it.
		if(DeckSupportToggle != null)
		{
			if(MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.deck_id == MonoSingleton<WebModelData>.GetInstance.UserInfos.support)
			{
				DeckSupportToggle.IsOn = true;
				if( _text_msg != null ) _text_msg.text = Localization.Get("Main_Deck");
			}
			else
			{
				DeckSupportToggle.IsOn = false;
				if( _text_msg != null ) _text_msg.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Clamps the stored index to the valid deck range and writes it back before moving the scroll
	/// view, then updates the toggle directly for that page.
	/// </summary>
	void refreshCurrSubDivision()
	{
		int currSubDivision = Mathf.Clamp(MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeckIndex, 0, getMaxDeckCount() - 1);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeckIndex = currSubDivision;

		ScrollRectController.WarpToSubDivision(currSubDivision);
		onChangeCurrSubDivision(currSubDivision);
	}
		
	IEnumerator createDeckEntries()
	{
		// The entry count follows the decks actually held, not max_deck_num; a null deck gets a
		// cleared entry.
		int maxDeckNum = MonoSingleton<WebModelData>.GetInstance.UserInfos.deck.Count;
		ScrollRectController.ReleaseIconList();
		for (int i = 0; i<maxDeckNum; ++i)
		{
			GameObject newEntry = Instantiate<GameObject>(DeckEntryPrefab.gameObject);
			newEntry.transform.SetParent(Holder, false);

			MainUI_Deck_DeckEntry deckEntry = newEntry.GetComponent<MainUI_Deck_DeckEntry>();
			deckEntry.OnTap_CardFrame += OnTap_CardFrame;

			if (MonoSingleton<WebModelData>.GetInstance.UserInfos.deck.Count > i && MonoSingleton<WebModelData>.GetInstance.UserInfos.deck[i] != null)
		    {
                deckEntry.Initialize(MonoSingleton<WebModelData>.GetInstance.UserInfos.deck[i]);
		    }
		    else
		    {
				deckEntry.Clear();
		    }

			ScrollRectController.CreatePageIcon(i == 0);
			DeckEntries.Add(deckEntry);

			// Yielding spreads creation over frames, one deck per frame.
			yield return null; 
		}
		yield return null;	// なぜかLayoutGroupで配置されるまで１フレームかかる
		
		refreshCurrSubDivision();
	}

	public void OnTap_CardFrame( MainUI_Deck_DeckEntry deck, MainUI_Deck_CharacterEntry character, int cardSlotIndex )
	{
		targetDeck						= deck;
		targetCharacter					= character;
		targetCardSlotIndex				= cardSlotIndex;

		// For the main slot, a first character without a card redirects the edit to that first
		// character; isTargetMainCharacter then records whether the target is the deck's first
		// character.
		if(targetCardSlotIndex == MainSlotIndex)
		{
			if(targetDeck.UserDeck.DeckCharacters[0].user_card_id <= 0)
				targetCharacter = deck.Characters[0];
			isTargetMainCharacter 	= (targetCharacter == deck.Characters[0] ? true : false);
		}


		StartCoroutine(openCardInventory_IE());
	}

	IEnumerator openCardInventory_IE()
	{
		// The selection menu is loaded on first use and kept for later taps.
		if(cardSelectionMenu == null)
		{
			yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
			cardSelectionMenu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
			if(cardSelectionMenu != null)
				cardSelectionController = cardSelectionMenu.MenuEventListener as MainUI_Deck_ObjectSelectionController;
		}

		// Subscriptions made here are removed in OnDeactivate_Inventory, which keeps one handler
		// per opening.
		if(cardSelectionMenu != null)
			cardSelectionMenu.OnDeactiveAction += OnDeactivate_Inventory;
		
		if(cardSelectionController != null)
		{
			cardSelectionController.OnConfirmCard 	+= OnTap_InventoryCardEntry;
			cardSelectionController.OnConfirmGadget += OnTap_InventoryGadgetEntry;
		}

		if(targetCardSlotIndex == MainSlotIndex)
		{
			bool showMainCard = 
				(isTargetMainCharacter == true) ? false : true; // 主人公のデッキ変更時はサポカ以外表示

			MainUI_Deck_ObjectSelectionController.ReplaceToCardSelection(showMainCard);	
		}	
		else
		{
			// Passes the character_id of the slot's main card, or 0 when none is set.
			int mainCardId = 0;
			if(targetCharacter.IsMainCardSet)
				mainCardId = targetCharacter.UserDeckCharacter.MainCard.UserCharacter.character_id;

			MainUI_Deck_ObjectSelectionController.ReplaceToGadgetSelection(targetDeck, targetCharacter, mainCardId);	
		}
	}

	public void OnTap_InventoryGadgetEntry(Models.UserGadget gadget)
	{
		if (gadget != null)
		{ 
			// A null gadget clears the slot; either way the whole deck is saved and the menu goes
			// back.
			targetCharacter.UserDeckCharacter.AddOrReplaceGadget(targetCardSlotIndex, gadget.id);
			targetCharacter.RefreshParameters();
		}
		else
		{
			targetCharacter.UserDeckCharacter.RemoveGadget(targetCardSlotIndex);
		}

		APIController.DoSaveDeckAPI(targetDeck.UserDeck);
		MonoSingleton<UIMenuManager>.GetInstance.Back();
	}

	public void OnTap_InventoryCardEntry(Models.UserCard card)
	{
		if (targetCardSlotIndex == MainSlotIndex)
		{
			if (card != null)
			{
				UISoundHelper.VoicePlay(card.Card.character_id, VoiceIndex.chara_deck_rnd);

				targetCharacter.UserDeckCharacter.user_card_id = card.id;
			}
			else
			{
				targetCharacter.UserDeckCharacter.user_card_id = 0;
			}

			// Choosing or removing the main card also clears that character's gadgets.
			targetCharacter.UserDeckCharacter.gadget_id.Clear();
			targetCharacter.RefreshMainCard();
		}

		// SetDeckCharacterID runs for every card confirmation before the deck is saved.
		MonoSingleton<WebModelData>.GetInstance.UserInfos.SetDeckCharacterID();
		APIController.DoSaveDeckAPI(targetDeck.UserDeck);
		MonoSingleton<UIMenuManager>.GetInstance.Back();
	}

	public void OnDeactivate_Inventory()
	{
		if(cardSelectionMenu != null)
			cardSelectionMenu.OnDeactiveAction -= OnDeactivate_Inventory;

		if(cardSelectionController != null)
		{
			cardSelectionController.OnConfirmCard 	-= OnTap_InventoryCardEntry;
			cardSelectionController.OnConfirmGadget -= OnTap_InventoryGadgetEntry;
		}
	}

	public void OnTap_SetAsSupportDeck(bool toggle)
	{
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);
		
		// Only switching on does anything; turning the toggle off sends no request. An invalid
		// current deck forces the toggle back off and shows a dialog.
		if (toggle)
		{
			if (MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.IsValid())
			{
				if (MonoSingleton<WebModelData>.GetInstance.UserInfos.support != MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.deck_id)
				{
					if( _text_msg != null ) _text_msg.text = Localization.Get("Main_Deck");

					// The local support ID is set right after the request starts, without waiting
					// for its result.
					APIController.DoSetSupportDeckAPI(MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck);
					MonoSingleton<WebModelData>.GetInstance.UserInfos.support = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck.deck_id;
					refreshSupportToggle();
				}
			}
			else
			{
				DeckSupportToggle.IsOn = false;
				string dialog_word = Localization.Get("Main_Deck_NotSetting");
				DialogManager.OpenDialog_OK(dialog_word, null);
			}
		}
	}
	
}
