using UnityEngine;

/// <summary>
/// The material picker for cards and gadgets. Its filters always return true, so every item is
/// shown, and locks only mark items that cannot be chosen.
/// </summary>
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

    private bool cardDisplayFilter(UICardEntry userCard)
    {
        UICardEntry.LockMask mask = UICardEntry.LockMask.None;
        // Each lock reason is OR-ed into the mask, so an item can carry several. SetLockMask is
        // called only when at least one reason applies.
        if(WebModelData.GetInstance.CurrentCombineBase != null && userCard.Card.id == WebModelData.GetInstance.CurrentCombineBase.id)
        {
            mask |= UICardEntry.LockMask.Lock_Base;
        }
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsUserCard(userCard.Card.id))
        {
            mask |= UICardEntry.LockMask.Lock_InDeck;
        }
        if (userCard.Card.IsFavorite)
        {
            mask |= UICardEntry.LockMask.Lock_InFavorite;
        }
        if (mask != UICardEntry.LockMask.None)
        {
            userCard.SetLockMask(mask);
        }
        return true;
    }

    private bool gadgetDisplayFilter(UIGadgetEntry userGadget)
    {
        UIGadgetEntry.LockMask mask = UIGadgetEntry.LockMask.None;

        if (WebModelData.GetInstance.CurrentCombineBase != null && userGadget.Gadget.id == WebModelData.GetInstance.CurrentCombineBase.id)
        {
            mask |= UIGadgetEntry.LockMask.Lock_Base;
        }
        if (WebModelData.GetInstance.UserInfos.AnyDeckContainsGadget(userGadget.Gadget.id))
        {
            mask |= UIGadgetEntry.LockMask.Lock_InDeck;
        }
        if (userGadget.Gadget.IsFavorite)
        {
            mask |= UIGadgetEntry.LockMask.Lock_InFavorite;
        }
        if (mask != UIGadgetEntry.LockMask.None)
        {
            userGadget.SetLockMask(mask);
        }
        return true;
    }
    #endregion
}
