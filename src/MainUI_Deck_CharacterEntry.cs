/*
 * Drives one character slot of a deck: a main card entry, gadget sub-slot entries, the character's
 * 3D model and its stats panel. Awake creates the entries under their holders and clears the view.
 * Initialize assigns a UserDeck_Character, and RefreshMainCard either fills every part from its
 * main card or calls Clear. Taps on the main entry are raised through OnTap_CardSlot with
 * MainUI_DeckController.MainSlotIndex, taps on gadget entries with their sub-slot index, and
 * CheckDeckSet is raised after each refresh.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Models;

public class MainUI_Deck_CharacterEntry : MonoBehaviour
{
    public Transform ModelHolder;

    // Card Entries
    public UICardEntry CardEntryPrefab;
    public UIGadgetEntry GadgetEntryPrefab;

    public Transform MainCardEntryHolder;
    public GameObject EmptyMainSlot;
    private UICardEntry MainCardEntry;

	private PlayerCharacterModel CurrentCharacterModel;

    public UIObjectDetails CardDetails;

    /// <summary>
    /// SubCardEntryHolders, EmptySubSlots, LockedSubSlots and sub_slot_lv are read by the same
    /// index as GadgetEntries, so the other three must be at least as long as SubCardEntryHolders.
    /// </summary>
    public List<Transform> SubCardEntryHolders = new List<Transform>();
    public List<GameObject> EmptySubSlots = new List<GameObject>();
    public List<GameObject> LockedSubSlots = new List<GameObject>();
    public List<Text> sub_slot_lv = new List<Text>();
    private List<UIGadgetEntry> GadgetEntries = new List<UIGadgetEntry>();

    // Events
    public event System.Action<MainUI_Deck_CharacterEntry, int> OnTap_CardSlot;
    public event System.Action CheckDeckSet;
    public UserDeck_Character UserDeckCharacter { get; private set;}
    /// <summary>
    /// Requires UserDeckCharacter to be set; MainUI_Deck_DeckEntry checks it before reading this.
    /// </summary>
    public bool IsMainCardSet
    {
        get{
			if (UserDeckCharacter.MainCard != null) {
                return true;
			} else {
				return false;	
			}
        }
    }
    public Color _change_color = Color.white;
    /// <summary>
    /// Handle from ModelLoader for the loaded model, or -1 when none is loaded; also used to hide
    /// the model when the menu loses focus.
    /// </summary>
    private int modelInstanceID = -1;

    private void Awake()
    {
        createCardEntries();
        // Clear runs after creation because it deactivates the entries created here.
        Clear();
    }

    private void OnEnable()
    {
        // Unity runs OnEnable after Awake on first enable, so the entries exist here.
        RefreshMainCard();
    }

    public void OnMenu_FocusChange(bool hasFocus)
    {
        if(modelInstanceID >= 0)
        {
            SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.SetModelVisible(modelInstanceID, hasFocus);
        }
    }

    // functions
    private void createCardEntries()
    {
        MainCardEntry = createCardEntry(MainCardEntryHolder);

        for(int i=0; i<SubCardEntryHolders.Count; i++)
        {
            GadgetEntries.Add(createGadgetEntry(SubCardEntryHolders[i]));
        }
    }
    private void OnTap_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        if(gadgetEntry != null){
            int index = GadgetEntries.IndexOf(gadgetEntry);

            OnTap_SubCard(index);
        }
    }

    private void OnTap_CardEntry(UICardEntry cardEntry)
    {
        if(cardEntry == MainCardEntry)
        {
            OnTap_MainCard();
        }
    }

    private UICardEntry createCardEntry(Transform target)
    {
        // Create card entry object
        GameObject entryObject = Instantiate(CardEntryPrefab.gameObject);
        entryObject.transform.SetParent(target, false);
        entryObject.GetComponent<RectTransform>().Stretch();

        // Return CardEntry component
        UICardEntry cardEntry = entryObject.GetComponent<UICardEntry>();
        cardEntry.ClearEvents();
        cardEntry.OnTapped += OnTap_CardEntry;
        return cardEntry;
    }
    private UIGadgetEntry createGadgetEntry(Transform target)
    {
        // Create card entry object
        GameObject entryObject = Instantiate(GadgetEntryPrefab.gameObject);
        entryObject.transform.SetParent(target, false);
        entryObject.GetComponent<RectTransform>().Stretch();

        // Return GadgetEntry component
        UIGadgetEntry gadgetEntry = entryObject.GetComponent<UIGadgetEntry>();
        gadgetEntry.ClearEvents();
        gadgetEntry.OnTapped += OnTap_GadgetEntry;
        return gadgetEntry;
    }

    public void Initialize(UserDeck_Character deckCharacter)
    {
        // A repeat call with the same object does nothing, so the model is not reloaded; call
        // RefreshMainCard to force a redraw. Clear leaves UserDeckCharacter set, so
        // re-initializing with the same object after Clear also does nothing.
        if(UserDeckCharacter != deckCharacter)
        {
            UserDeckCharacter = deckCharacter;
            RefreshMainCard();
        }
    }

    public void RefreshMainCard()
    {
        if(UserDeckCharacter != null && UserDeckCharacter.MainCard != null)
        {
            MainCardEntry.Initialize(UserDeckCharacter.MainCard);
            MainCardEntry.gameObject.SetActive(true);
            EmptyMainSlot.gameObject.SetActive(false);

            // The previous model is unloaded before loading so swapping main cards does not leave
            // earlier models loaded.
            if (modelInstanceID >= 0) {
                SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.UnloadModel(modelInstanceID);
                modelInstanceID = -1;
            }
            modelInstanceID = SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.LoadModel(ModelHolder, UserDeckCharacter.MainCard.model_id);

            int characterLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(UserDeckCharacter.MainCard.Card);

			CurrentCharacterModel = new PlayerCharacterModel(
				UserDeckCharacter.MainCard.Card, 
                UserDeckCharacter.MainCard.level,
                characterLevel,
                UserDeckCharacter.MainCard.luck
			);
			
            UserCharacter userCharacter = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(UserDeckCharacter.MainCard.Card.character_id);
            // Slots at or beyond the character level's sub_card_num show their lock. For example,
            // with sub_card_num 2 and four slots, slots 2 and 3 are locked and 0 and 1 are open.
            int subCardsLimit = userCharacter.CharacterLevel.sub_card_num;
            for (int i = 0; i < LockedSubSlots.Count; i++)
            {
                LockedSubSlots[i].gameObject.SetActive(i >= subCardsLimit);
            }

            for (int i = 0; i < GadgetEntries.Count; i++)
            {
                GadgetEntries[i].SetCharacterHolderID ( userCharacter.character_id, true );
            }

            RefreshParameters();
        }
        else
        {
            Clear();
        }
        
        // Raised on both branches so the deck row can update its state text whether a card was set
        // or cleared.
        if (CheckDeckSet != null)
            CheckDeckSet();
    }

    /// <summary>
    /// Needs CurrentCharacterModel, which only RefreshMainCard builds, so call this only after a
    /// main card has been shown. Stats come from the model after gadgets and the character's level
    /// bonus are applied. ChangeParameterTextColor is given _change_color and a second model built
    /// from the same card, level and luck without that call.
    /// </summary>
    public void RefreshParameters()
    {
        CurrentCharacterModel.SetGadgetsAndCharacterBonus(UserDeckCharacter.Gadgets, UserDeckCharacter.MainCard.UserCharacter.level);		
        CardDetails.Initialize(CurrentCharacterModel, true);
        CardDetails.ClearTextColor();
        CardDetails.ChangeParameterTextColor ( _change_color, new PlayerCharacterModel(
			UserDeckCharacter.MainCard.Card, CurrentCharacterModel.level,
            UserDeckCharacter.MainCard.UserCharacter.level, UserDeckCharacter.MainCard.luck
		));

        for (int i = 0; i < GadgetEntries.Count; i++)
        {
            // A slot is filled only when Gadgets has a non-null item at that index; for example,
            // one gadget and three slots fill slot 0 and show slots 1 and 2 as empty.
            if (UserDeckCharacter.Gadgets.Count > i && UserDeckCharacter.Gadgets[i] != null)
            {
                GadgetEntries[i].Initialize(UserDeckCharacter.Gadgets[i]);
                GadgetEntries[i].SetCharacterHolderID ( UserDeckCharacter.MainCard.UserCharacter.character_id, true);
                sub_slot_lv[i].text = string.Format(Localization.Get("FriendList_Entry_UserLevel"), UserDeckCharacter.Gadgets[i].level.ToString());
                GadgetEntries[i].gameObject.SetActive(true);
                EmptySubSlots[i].gameObject.SetActive(false);
            }
            else
            {
                GadgetEntries[i].gameObject.SetActive(false);
                EmptySubSlots[i].gameObject.SetActive(true);
                sub_slot_lv[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Hides every gadget and empty marker, shows all lock markers and unloads the model, so the
    /// slot looks locked and empty until the next RefreshMainCard.
    /// </summary>
    public void Clear()
    {
        MainCardEntry.gameObject.SetActive(false);
        EmptyMainSlot.gameObject.SetActive(true);

        for (int i = 0; i < GadgetEntries.Count; i++)
        {
            GadgetEntries[i].gameObject.SetActive(false);
            GadgetEntries[i].ClearCharacterHolderID(  );
            EmptySubSlots[i].gameObject.SetActive(false);
            LockedSubSlots[i].gameObject.SetActive(true);
        }

        if (modelInstanceID >= 0)
        {
            SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.UnloadModel(modelInstanceID);
            modelInstanceID = -1;
        }

        CardDetails.Clear();
    }

    // events
    public void OnTap_MainCard()
    {
        if (OnTap_CardSlot != null)
        OnTap_CardSlot(this, MainUI_DeckController.MainSlotIndex);
    }
    /// <summary>
    /// Without a main card, any sub-slot tap is treated as a main-slot tap; with one, indexes at or
    /// beyond sub_card_num raise nothing.
    /// </summary>
    public void OnTap_SubCard(int subCardIndex)
    {
		if(UserDeckCharacter.MainCard != null) {
            UserCharacter userCharacter = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(UserDeckCharacter.MainCard.Card.character_id);
            int subCardsLimit = userCharacter.CharacterLevel.sub_card_num;

            if (subCardIndex < subCardsLimit)
            {
                if (OnTap_CardSlot != null)
                    OnTap_CardSlot(this, subCardIndex);
            }
        }
        else
        {
            OnTap_MainCard();
        }
    }
}
