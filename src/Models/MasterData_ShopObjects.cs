/*
 * Master table of what shops give; one shop can give several objects, so the lookup by shop
 * returns every matching row.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_ShopObjects : MasterDataTable<MasterData_ShopObject>
	{
		public List<MasterData_ShopObject> ShopObjects
		{
			get { return Rows; }
		}

		public List<MasterData_ShopObject> GetShopObjectsForShopID(int shopID)
		{
			return FindAll((MasterData_ShopObject x) => x.shop_id == shopID);
		}
	}
}
