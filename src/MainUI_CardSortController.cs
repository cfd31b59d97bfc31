/// <summary>
/// The sort menu of the card and gadget lists: edits the cache a list gave it (sort key, order, rarity and element
/// filter) and confirms, which sorts the list again.
/// </summary>
public class MainUI_CardSortController : AUIMenuEventListener
{
    private CardSortCache cache;

    public void SetCache(CardSortCache sortCache)
    {
        cache = sortCache;
    }

    public void OnTap_SortType(CardInventory_Sort.SortTypes sortType)
    {
        cache.TempCardSort.SortType = sortType;
    }

    public void OnTap_Order()
    {
        cache.TempCardSort.Ascending = !cache.TempCardSort.Ascending;
    }

    public void OnTap_Rarity(int rarity)
    {
        Toggle(cache.TempCardFilter.Rarities, rarity);
    }

    public void OnTap_Element(ApiConstants.CardElements element)
    {
        Toggle(cache.TempCardFilter.Elements, element);
    }

    public void OnTap_Confirm()
    {
        MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
        cache.Confirm();
    }

    private static void Toggle<T>(System.Collections.Generic.List<T> list, T value)
    {
        if (!list.Remove(value))
        {
            list.Add(value);
        }
    }
}
