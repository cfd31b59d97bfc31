/// <summary>
/// The friend list's sort and filter, chosen in the card sort menu (the rows show leader cards).
/// </summary>
public class FriendSortCache : CardSortCache
{
	public void Clear()
	{
		TempCardSort = new CardInventory_Sort();
		TempCardFilter = new CardInventory_Filter();
	}
}
