using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The answer of shop/buy: the new counts of the items it changed (the orbs spent included) and
	/// the stamina after the purchase.
	/// </summary>
	public class Shop_BuyItemResponseModel : WebModelBase
	{
		public List<UserItemInfo> item { get; set; }

		public long stamina { get; set; }

		public long stamina_ts { get; set; }

		public Shop_BuyItemResponseModel()
		{
			item = new List<UserItemInfo>();
		}
	}
}
