/*
 * Holds the item rows, with a lookup by item id that takes either a raw int or an Items value and
 * returns null when none matches.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Items : MasterDataTable<MasterData_Item>
	{
		public List<MasterData_Item> Items
		{
			get { return Rows; }
		}

		public MasterData_Item GetItemForItemID(int itemID)
		{
			return Find((MasterData_Item x) => x.item_id == itemID);
		}

		public MasterData_Item GetItemForItemID(MasterData_Item.Items itemID)
		{
			return GetItemForItemID((int)itemID);
		}
	}
}
