/*
 * Shop master table: lists shops by type, or by type and event, and reads a shop's sale periods
 * from the period table with period type 2 and the shop id as period id.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Shops : MasterDataTable<MasterData_Shop>
	{
		public List<MasterData_Shop> shops
		{
			get { return Rows; }
		}

		/// <summary>
		/// A property, yet it filters all rows again on every read.
		/// </summary>
		public List<MasterData_Shop> GetCardBoxExtensionShopList
		{
			get { return FindAll((MasterData_Shop x) => x.shop_type == (int)MasterData_Shop.ShopType.CardBoxExtension); }
		}

		public List<MasterData_Shop> GetGadgetBoxExtensionShopList
		{
			get { return FindAll((MasterData_Shop x) => x.shop_type == (int)MasterData_Shop.ShopType.GadgetBoxExtension); }
		}

		public List<MasterData_Shop> GetEventExchangePoint(MasterData_Shop.ShopType shopType, int eventID)
		{
			// Type and event must both match, so shops of other events are left out.
			return FindAll((MasterData_Shop x) => x.shop_type == (int)shopType && x.event_id == eventID);
		}

		/// <summary>
		/// The sale periods of a shop (period_type 2).
		/// </summary>
		public List<MasterData_Period> Periods(int shopID)
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.FindAll((MasterData_Period x) => x.period_type == 2 && x.period_id == shopID);
		}

		/// <summary>
		/// Checks the same type-2, shop-id periods that Periods lists.
		/// </summary>
		public bool CurrentPeriodCheck(int shopID)
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Periods.IsInAnyPeriod(2, shopID);
		}
	}
}
