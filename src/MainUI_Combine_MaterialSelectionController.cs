/*
 * Collects the materials chosen for a combine and keeps a live preview of the result. Card and
 * gadget taps come from the inventory menu, and stone counts come from the stone menu; all of them
 * go into three lists that share a cap of ten entries. After each change the selection count,
 * price, experience gain, and luck and level previews are recomputed. Inventory taps are
 * subscribed in Awake. Detail-dialog status changes are subscribed on activation and removed on
 * deactivation, so that favoriting a selected item drops it from the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainUI_Combine_MaterialSelectionController : AUIMenuEventListener
{
    #region Constants

    /// <summary>
    /// The cap counts list entries, not quantities: one stone entry counts as one whatever its
    /// selected count is.
    /// </summary>
    private const int MaxSelection = 10;

    #endregion
    #region Exposed Attributes

    public MainUI_Combine_ObjectMaterialMenu CardMenu;
    public MainUI_Combine_StoneMaterialMenu StoneMenu;
    public Text SelectedEntriesCount;
    public Text PriceText;
    public Text ReceiveExpText;
    public MainUI_Combine_InfoObject LuckObject;
    public MainUI_Combine_InfoObject LevelObject;

    public Color CanPayPriceColor = Color.white;
    public Color CanNotPayPriceColor = Color.red;

	public GameObject _card_list;			//カードリストObj
	public GameObject _gadget_listr;		//ガジェットリストObj
	public Image _list_title;					//リストタイトル
	public Sprite _title_card;
	public Sprite _title_gadget;
	public GameObject fudda_holder;

	#endregion
    #region Attributes

    /// <summary>
    /// Holds cards and gadgets in the order they were picked, for the numbered badges; stones are
    /// never added here.
    /// </summary>
    private List<IconBase> m_SelectIconList = new List<IconBase>();
    public List<UICardEntry> SelectedCards { get; private set; }
    public List<UIGadgetEntry> SelectedGadgets { get; private set; }
    public List<UIStoneEntry> SelectedStones { get; private set; }

    #endregion
    #region MonoBehaviour Functions

    // Use this for initialization
    void Awake()
    {
        SelectedCards = new List<UICardEntry>();
        SelectedGadgets = new List<UIGadgetEntry>();
        SelectedStones = new List<UIStoneEntry>();

        CardMenu.CardInventory.OnTap_CardEntry += OnTapped_CardEntry;
        CardMenu.GadgetInventory.OnTap_GadgetEntry += OnTapped_GadgetEntry;
        StoneMenu.OnTapped_StoneCount += OnTapped_Stone;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

		// Marks that the background scene parts were taken over, so OnMenuDeactivate knows to
		// restore them.
		m_UseBG = true;
		SimpleSingleton<MainSceneBGController>.GetInstance.SetFuddaParents( fudda_holder.transform );
                
        // The type of the combine base decides whether the card list or the gadget list is shown,
        // and which title sprite is used.
        if (WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
		{
			MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Card);
            _card_list.SetActive(true);
            _gadget_listr.SetActive(false);
			_list_title.sprite = _title_card;
        }
		else
		{
			MainUI_InventoryController.SetMenuTypeToOpen(MainUI_InventoryController.MenuTypes.Gadget);
            _card_list.SetActive(false);
            _gadget_listr.SetActive(true);
			_list_title.sprite = _title_gadget;
		}

        CardMenu.OnMenuActivate();
        StoneMenu.OnMenuActivate();

        CardMenu.transform.SetAsLastSibling();

        refreshTextValues();

        // These handlers are removed in OnMenuDeactivate, so each activation adds exactly one
        // pair.
        DialogManager.GetInstance.CardDetailController.OnChangeStatus += onChangeCardStatus;
        DialogManager.GetInstance.GadgetDetailController.OnChangeStatus += onChangeGadgetStatus;
    }

	//フォーカス、フォーカス外れたとき
	public override void OnLoseFocus() {

		base.OnLoseFocus();
		SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;
	}

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
		// Scene parts are restored only if this menu took them over on activation; the flag is
		// then cleared.
		if(m_UseBG)
        	SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts();
        m_UseBG = false;

        CardMenu.OnMenuDeactivate();
        StoneMenu.OnMenuDeactivate();

        // The dialog manager may no longer exist at this point, so unsubscribing is skipped when
        // it has no instance.
        if(DialogManager.HasInstance() ){
            DialogManager.GetInstance.CardDetailController.OnChangeStatus -= onChangeCardStatus;
            DialogManager.GetInstance.GadgetDetailController.OnChangeStatus -= onChangeGadgetStatus;
        }
    }

    private void onChangeCardStatus(UICardEntry cardEntry)
    {
        // Only a change to favorite matters, because the material filter locks favorites; an
        // unselected card makes unselectEntry return false without changing anything.
        if (cardEntry.Card.IsFavorite)
        {
            unselectEntry(cardEntry);
            refreshTextValues();
        }
    }

    private void onChangeGadgetStatus(UIGadgetEntry gadgetEntry)
    {
        if (gadgetEntry.Gadget.IsFavorite)
        {
            unselectEntry(gadgetEntry);
            refreshTextValues();
        }
    }

    #endregion

    #region Interface

    public override Coroutine Initialize()
    {
        CardMenu.Initialize();
        StoneMenu.Initialize();
        
        return base.Initialize();
    }

    /// <summary>
    /// Empties every selection and tells both material menus to reset. Each loop keeps taking the
    /// first element until the list is empty, because unselectEntry and Remove shrink the list they
    /// are reading.
    /// </summary>
    public void Reset()
    {
        while (SelectedCards.Count > 0)
        {
            unselectEntry(SelectedCards[0]);
        }
        SelectedCards.Clear();
        while (SelectedGadgets.Count > 0)
        {
            unselectEntry(SelectedGadgets[0]);
        }
        SelectedGadgets.Clear();
        while (SelectedStones.Count > 0)
        {
            // Stones are cleared by zeroing their displayed count before they are dropped from the
            // list.
            SelectedStones[0].LockUseTextType(UIStoneEntry.eTextType.CONSUMPTION);
            SelectedStones[0].SetSelectedCount(0);
            SelectedStones.Remove(SelectedStones[0]);
        }
        SelectedStones.Clear();
        // unselectEntry has already removed every card and gadget from this list, so this loop
        // normally finds it empty.
        while (m_SelectIconList.Count > 0)
        {
            m_SelectIconList.Remove(m_SelectIconList[0]);
        }
        m_SelectIconList.Clear();
        refreshTextValues();

        CardMenu.OnReset();
        StoneMenu.OnReset();
    }

    #endregion
    #region Events

    public void OnTap_CardList()
    {
        CardMenu.transform.SetAsLastSibling();
    }

    public void OnTap_StoneList()
    {
        StoneMenu.transform.SetAsLastSibling();
    }

    private int currentSelectionCount()
    {
        return SelectedCards.Count + SelectedGadgets.Count + SelectedStones.Count;
    }

    private void refreshTextValues()
    {
        // Shows the current count over the cap, for example "3 / 10".
        SelectedEntriesCount.text = string.Format("{0} / {1}", currentSelectionCount(), MaxSelection);
        var price = ApiConstants.GetCombinePrice(WebModelData.GetInstance.CurrentCombineBase, SelectedCards, SelectedGadgets, SelectedStones);
        PriceText.text = price.ToString();
        // The price is red when the player's in-game currency is below it, but this does not block
        // the selection.
        bool bCanPay = WebModelData.GetInstance.UserInfos.GetInGameCurrency() >= price;
        PriceText.color = bCanPay ? CanPayPriceColor : CanNotPayPriceColor;

        int receiveExp = ApiConstants.GetCombineExpGain(
            WebModelData.GetInstance.CurrentCombineBase,
            SelectedCards,
            SelectedGadgets,
            SelectedStones);

        ReceiveExpText.text = receiveExp.ToString();

        if (WebModelData.GetInstance.CurrentCombineBase != null
            && WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Card)
        {
            var card = WebModelData.GetInstance.CurrentCombineBase as Models.UserCard;

            var luck = ApiConstants.GetSimulatedLuck(
                card,
                SelectedCards);

            // The cap argument of 0 is ignored, because the Luck path always uses 99.
            LuckObject.InfoUpdate(card.luck, luck, 0, MainUI_Combine_InfoObject.eParamterID.Luck);
            LuckObject.gameObject.SetActiveSafe(true);

            // The previewed level comes from the base's current experience plus the gain just
            // computed, looked up for the base's level type.
            var level = WebModelData.GetInstance.MasterData.CardLevels.GetLevelForExpAndType(card.level_type, card.level, card.exp + receiveExp);

            LevelObject.InfoUpdate(card.level, level, card.MaxLevel, MainUI_Combine_InfoObject.eParamterID.Level);
        }
        else if (WebModelData.GetInstance.CurrentCombineBase != null
            && WebModelData.GetInstance.CurrentCombineBase.ObjectType == ApiConstants.ObjectTypes.Gadget)
        {
            var gadget = WebModelData.GetInstance.CurrentCombineBase as Models.UserGadget;

            var level = WebModelData.GetInstance.MasterData.CardLevels.GetLevelForExpAndType(gadget.level_type, gadget.level, gadget.exp + receiveExp);

            LevelObject.InfoUpdate(gadget.level, level, gadget.MaxLevel, MainUI_Combine_InfoObject.eParamterID.Level);

            // Gadgets have no luck, so the luck preview is hidden; it is also hidden when there is
            // no combine base.
            LuckObject.gameObject.SetActiveSafe(false);
        }
        else
        {
            LuckObject.gameObject.SetActiveSafe(false);
        }
    }

    public bool unselectEntry(UICardEntry cardEntry)
    {
        if (SelectedCards.Contains(cardEntry))
        {
            SelectedCards.Remove(cardEntry);
            m_SelectIconList.Remove(cardEntry);
            // Renumbers the remaining badges so there are no gaps: with A, B and C picked,
            // removing B leaves A as 1 and C as 2.
            UpdateSelectNumber();
            cardEntry.SetSelectedIcon(false);
            return true;
        }

        return false;
    }

    public bool unselectEntry(UIGadgetEntry gadgetEntry)
    {
        if (SelectedGadgets.Contains(gadgetEntry))
        {
            SelectedGadgets.Remove(gadgetEntry);
            m_SelectIconList.Remove(gadgetEntry);
            UpdateSelectNumber();
            gadgetEntry.SetSelectedIcon(false);
            return true;
        }

        return false;
    }

    private bool selectEntry(UICardEntry cardEntry)
    {
        // The cap is checked before anything changes, so a tap at ten selected entries leaves the
        // card unselected and returns false.
        if (currentSelectionCount() < MaxSelection)
        {
            cardEntry.SetSelectedIcon(true);
            SelectedCards.Add(cardEntry);
            m_SelectIconList.Add(cardEntry);
            // The badge number is this item's position in m_SelectIconList, stones left out.
            cardEntry.SetSelectNumber(m_SelectIconList.Count);
            return true;
        }
        return false;
    }

    private bool selectEntry(UIGadgetEntry gadgetEntry)
    {
        if (currentSelectionCount() < MaxSelection)
        {
            gadgetEntry.SetSelectedIcon(true);
            SelectedGadgets.Add(gadgetEntry);
            m_SelectIconList.Add(gadgetEntry);
            gadgetEntry.SetSelectNumber(m_SelectIconList.Count);
            return true;
        }
        return false;
    }

    private void OnTapped_CardEntry(UICardEntry cardEntry)
    {
        bool bValidChange = false;
        // A tap toggles selection: a selected card is removed, and any other card is added if
        // there is room.
        if (SelectedCards.Contains(cardEntry))
        {
            bValidChange = unselectEntry(cardEntry);
        }
        else
        {
            bValidChange = selectEntry(cardEntry);
        }

        // The texts are refreshed only when the selection actually changed, which skips refused
        // taps at the cap.
        if (bValidChange)
            refreshTextValues();
    }

    private void OnTapped_GadgetEntry(UIGadgetEntry gadgetEntry)
    {
        bool bValidChange = false;
        if (SelectedGadgets.Contains(gadgetEntry))
        {
            bValidChange = unselectEntry(gadgetEntry);
        }
        else
        {
            bValidChange = selectEntry(gadgetEntry);
        }

        if (bValidChange)
            refreshTextValues();
    }

    private void OnTapped_Stone(UIStoneEntry stoneEntry, int count)
    {
        // The count is applied first. The list is only changed when crossing zero, so a changed
        // non-zero count on a stone already in the list just updates the count. A new stone is
        // refused at MaxSelection.
        if (count > 0 && !SelectedStones.Contains(stoneEntry) && currentSelectionCount() >= MaxSelection)
            return;
        // The count and text mode are applied even when the list does not change, so the entry
        // shows the confirmed count; a count of 0 for a stone not in the list only updates its
        // display.
        stoneEntry.LockUseTextType(UIStoneEntry.eTextType.CONSUMPTION);
        stoneEntry.SetSelectedCount(count);
        if (SelectedStones.Contains(stoneEntry))
        {
            if (count == 0)
            {
                SelectedStones.Remove(stoneEntry);
            }
        }
        else
        {
            if (count > 0)
            {
                SelectedStones.Add(stoneEntry);
            }
        }

        // The texts are refreshed after every stone confirmation, even one that changes no list
        // membership.
        refreshTextValues();
    }

    public void OnTap_Clear()
    {
        Reset();
    }

    public void OnTap_Confirm()
    {
        // Confirm keeps the current selection lists and returns to the previous menu.
        UIMenuManager.GetInstance.Back();
    }
    
    /// <summary>
    /// 選択肢変更メソッド
    /// </summary>
    private void UpdateSelectNumber() {
        // Badge numbers start at 1 and follow the order in m_SelectIconList.
        for (int i = 0; i < m_SelectIconList.Count; i++) {
            m_SelectIconList[i].SetSelectNumber(i + 1);
        }
    }
    #endregion
}
