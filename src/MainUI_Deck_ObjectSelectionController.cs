/*
 * Inventory menu for picking a card or gadget for a deck. The static Replace methods store the
 * target deck, the character, the character id and whether removal is allowed, then swap to this
 * menu; OnMenuActivate and the display filters read those values. The filters lock cards already
 * in the deck or matching a protected slot's character, and gadgets in use, marking whether the
 * target character holds them. Tapping an entry opens a confirmation popup, and its OK button
 * raises OnConfirmCard or OnConfirmGadget. An entry with no object, the clear button, raises the
 * event with null straight away.
 */
using UnityEngine;
using Models;
using UnityEngine.UI;

public class MainUI_Deck_ObjectSelectionController : MainUI_InventoryController
{
    #region Exposed Variables

    public UIObjectConfirmationPopUp ObjectConfirmation;

    //切り替え用タイトル
    public Image switch_title;
    public Sprite title_card;
    public Sprite title_gadget;

    #endregion

    #region Events

    public event System.Action<UserCard> OnConfirmCard;
    public event System.Action<UserGadget> OnConfirmGadget;

    #endregion
    #region Temporary Attributes

    /// <summary>
    /// These are static because they are set by the Replace methods before the menu is replaced,
    /// and are read later by this menu's instance.
    /// </summary>
    private static bool AllowRemoveEntry;
    private static int TargetCharacterID;
    private static MainUI_Deck_DeckEntry TargetDeck;
    private static MainUI_Deck_CharacterEntry TargetCharacter;

    #endregion

    protected override void Awake()
    {
        base.Awake();
        CardInventory.SetDisplayFilter(deckDisplayFilter);
        CardInventory.OnTap_CardEntry += OnTapped_CardEntry;

        GadgetInventory.SetDisplayFilter(deckGadgetDisplayFilter);
        GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;
    }

    #region Navigation
    public static void ReplaceToGadgetSelection(MainUI_Deck_DeckEntry targetDeck, MainUI_Deck_CharacterEntry targetCharacter, int targetCharacterID)
    {
        TargetDeck = targetDeck;
        TargetCharacter = targetCharacter;
        TargetCharacterID = targetCharacterID;
        AllowRemoveEntry = true;

        MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Gadget);
        UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
    }

    /// <summary>
    /// Card selection sets only the removal flag; the target deck, character and id stay as the
    /// last gadget selection left them.
    /// </summary>
    public static void ReplaceToCardSelection(bool allowRemove)
    {
        AllowRemoveEntry = allowRemove;
        MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Card);
        UIMenuManager.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Deck_ObjectSelection);
    }

    public override void OnMenuActivate()
    {
        SetRemoveEntryVisible(AllowRemoveEntry);
        base.OnMenuActivate();

        if(bg_holder != null) {
            SimpleSingleton<MainSceneBGController>.GetInstance.SetSceneBG(MainSceneBGController.eSceneBGID.common_bg_01,bg_holder.transform);
        }

        //アクセスしてきたメニューによりスイッチ
        if (_menuType == MainUI_InventoryController.MenuTypes.Card)
        {
            switch_title.sprite = title_card;
        }
        else
        {
            switch_title.sprite = title_gadget;
        }

    }

    #endregion
    #region Display Filters

    private bool deckDisplayFilter(UICardEntry cardEntry)
    {

        // Names the one deck slot whose character may not be duplicated: slot 1 normally, or slot
        // 0 when removal is allowed. For example, with removal off, a card sharing the character
        // of slot 1's main card gets Lock_Same.
        var notChangableIndex = 1;
        if (AllowRemoveEntry)
        {
            notChangableIndex = 0;
        }

        var currentDeck = WebModelData.GetInstance.UserInfos.CurrentDeck;
        for (int i = 0; i < currentDeck.DeckCharacters.Count; i++)
        {
            if (currentDeck.DeckCharacters[i] != null && cardEntry != null)
            {
                // A card already placed in any slot is locked as in-deck; the same-character check
                // is then skipped for that slot.
                if (cardEntry.Card != null && currentDeck.DeckCharacters[i].user_card_id == cardEntry.Card.id)
                {
                    cardEntry.SetLockMask(UICardEntry.LockMask.Lock_InDeck);
                }
                else if (notChangableIndex == i && cardEntry.Card != null && currentDeck.DeckCharacters[i].MainCard != null && currentDeck.DeckCharacters[i].MainCard.UserCharacter != null && 
                    currentDeck.DeckCharacters[i].MainCard.UserCharacter.character_id == cardEntry.Card.UserCharacter.character_id) {

                    cardEntry.SetLockMask(UICardEntry.LockMask.Lock_Same);
                }
            }
        }
        return true;
    }

    private bool deckGadgetDisplayFilter(UIGadgetEntry gadgetEntry)
    {
        var currentDeck = WebModelData.GetInstance.UserInfos.CurrentDeck;

        // Without a target character, every in-deck gadget is treated as held by another
        // character.
        Models.UserDeck_Character targetDeckCharacter = null;
        if (TargetCharacter != null)
        {
            targetDeckCharacter = TargetCharacter.UserDeckCharacter;
        }

        /// ターゲットキャラの置かれている場所
        bool bInDeck = false;

        for (int i = 0; i < currentDeck.DeckCharacters.Count; i++)
        {
            if (currentDeck.DeckCharacters[i] != null)
            {
                for (int j = 0; j < currentDeck.DeckCharacters[i].gadget_id.Count; j++)
                {
                    // A gadget used by several slots is matched once per slot, so the holder flag
                    // from the last matching slot is the one that remains.
                    if (currentDeck.DeckCharacters[i].gadget_id[j] == gadgetEntry.Gadget.id)
                    {
                        bInDeck = true;
                        // True means the gadget is already equipped on the very character being
                        // edited.
                        if (targetDeckCharacter != null && targetDeckCharacter == currentDeck.DeckCharacters[i])
                        {
                            //　同一キャラ
                            gadgetEntry.SetCharacterHolderID(TargetCharacterID, true);
                        }
                        else
                        {
                            //　別キャラ
                            gadgetEntry.SetCharacterHolderID(TargetCharacterID, false);
                        }

                        gadgetEntry.SetLockMask(UIGadgetEntry.LockMask.Lock_InDeck);
                    }
                }
            }
        }

        // Gadgets not in any slot are still given the target character id, with the holder flag
        // false.
        if (!bInDeck)
        {
            gadgetEntry.SetCharacterHolderID(TargetCharacterID, false);
        }
        return true;
    }
    #endregion

    #region Events

    protected void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        if (cardEntry.Card != null)
        {
            ObjectConfirmation.Open(cardEntry.Card);
        }
        else
        {
            //ここに来るのは「クリア」ボタン
            OnConfirmEntry_Card(null);
        }
    }

    protected void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        if (gadgetEntry.Gadget != null)
        {
            ObjectConfirmation.Open(gadgetEntry.Gadget);
        }
        else
        {
            //ここに来るのは「クリア」ボタン
            OnConfirmEntry_Gadget(null);
        }
    }

    /// <summary>
    /// ポップアップ上のOKボタン
    /// </summary>
    public void OnConfirmEntry(AEntityData_Leveled objectData)
    {
        // A null object does nothing here; clearing goes through the tap handlers instead, and
        // types other than UserCard and UserGadget are ignored.
        if (objectData != null)
        {
            if (objectData is UserCard)
            {
                OnConfirmEntry_Card(objectData as UserCard);
            }
            else if (objectData is UserGadget)
            {
                OnConfirmEntry_Gadget(objectData as UserGadget);
            }
        }
    }

    private void OnConfirmEntry_Card(UserCard userCard)
    {
        // The event is raised only if something subscribed; otherwise the confirmation is dropped.
        if (OnConfirmCard != null)
        {
            OnConfirmCard(userCard);
        }
    }

    private void OnConfirmEntry_Gadget(UserGadget userGadget)
    {
        if (OnConfirmGadget != null)
        {
            OnConfirmGadget(userGadget);
        }
    }
    #endregion
}
