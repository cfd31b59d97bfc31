namespace Models
{
	public class MasterData_Shop : WebModelBase
	{
		public enum ShopType
		{
			CardBoxExtension = 1,
			GadgetBoxExtension = 2,
			Shop_EventExchangePointForChara = 3,
			Shop_EventExchangePointForGadget = 4,
			Shop_EventExchangePointForItem = 5
		}

		public int shop_id { get; set; }

		public int shop_type { get; set; }

		public int event_id { get; set; }

		public string description { get; set; }

		/// <summary>
		/// The price, in premium items or, for exchanges, event points.
		/// </summary>
		public int consume_num { get; set; }

		/// <summary>
		/// How often it can be bought; 0 for no limit.
		/// </summary>
		public int max_cnt { get; set; }

		public int sort { get; set; }
	}
}
