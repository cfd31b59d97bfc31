using System;

/// <summary>
/// The sort and filter a list keeps; the sort menu edits them and confirms, which tells the list to sort again.
/// </summary>
public class CardSortCache
{
    public CardInventory_Sort TempCardSort = new CardInventory_Sort();

    public CardInventory_Filter TempCardFilter = new CardInventory_Filter();

    public event Action<CardInventory_Sort, CardInventory_Filter> OnConfirmWithArgs;

    public void Confirm()
    {
        if (OnConfirmWithArgs != null)
        {
            OnConfirmWithArgs(TempCardSort, TempCardFilter);
        }
    }
}
