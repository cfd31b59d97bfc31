/*
 * Material inventory for a combine. Display filters are installed on the card and gadget lists at
 * Awake. The filters never hide an entry, because they always return true. Instead they flag
 * entries that must not be used: the combine base itself, anything in any deck, and favorites,
 * combined into one lock mask.
 */
using UnityEngine;

public class MainUI_Combine_ObjectMaterialMenu : MainUI_InventoryController
{
    #region Initialization

    protected override void Awake()
    {
        base.Awake();
        CardInventory.SetDisplayFilter(cardDisplayFilter);
        GadgetInventory.SetDisplayFilter(gadgetDisplayFilter);
    }

    public void OnReset()
    {
    }
    #endregion
    #region Display Filters

    private bool cardDisplayFilter(UICardEntry cardEntry)
    {
        UICardEntry.LockMask mask = UICardEntry.LockMask.None;
        // The base is matched by id, so the base card stays visible but locked and cannot be used
        // on itself.
        if(WebModelData.GetInstance.CurrentCombineBase != null && cardEntry.Card.id == WebModelData.GetInstance.CurrentCombineBase.id)
        {
            mask |= UICardEntry.LockMask.Lock_Base;
        }
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsUserCard(cardEntry.Card.id))
        {
            mask |= UICardEntry.LockMask.Lock_InDeck;
        }
        if (cardEntry.Card.IsFavorite)
        {
            mask |= UICardEntry.LockMask.Lock_InFavorite;
        }
        // SetLockMask is called only when at least one flag applies; an entry with no flags gets
        // no call here.
        if (mask != UICardEntry.LockMask.None)
        {
            cardEntry.SetLockMask(mask);
        }
        return true;
    }

    private bool gadgetDisplayFilter(UIGadgetEntry gadgetEntry)
    {
        UIGadgetEntry.LockMask mask = UIGadgetEntry.LockMask.None;

        if (WebModelData.GetInstance.CurrentCombineBase != null && gadgetEntry.Gadget.id == WebModelData.GetInstance.CurrentCombineBase.id)
        {
            mask |= UIGadgetEntry.LockMask.Lock_Base;
        }
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsGadget(gadgetEntry.Gadget.id))
        {
            mask |= UIGadgetEntry.LockMask.Lock_InDeck;
        }
        if (gadgetEntry.Gadget.IsFavorite)
        {
            mask |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }
        if (mask != UIGadgetEntry.LockMask.None)
        {
            gadgetEntry.SetLockMask(mask);
        }
        return true;
    }
    #endregion
}
