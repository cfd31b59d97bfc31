namespace Models
{
	public class MasterData_Item : WebModelBase
	{
		/// <summary>
		/// The item ids the code refers to. Event points are items too, with the event id as item
		/// id.
		/// </summary>
		public enum Items
		{
			InGameCurrency = 1,
			FreePurchaseItem = 2,
			PaidPurchaseItem = 3,
			HeroPoint = 4,
			CardInventoryMax = 5,
			GadgetInventoryMax = 6,
			TicketLessonSlot = 7
		}

		public int item_id { get; set; }

		public string name { get; set; }

		/// <summary>
		/// The most a player can hold; 0 for no limit.
		/// </summary>
		public long max_count { get; set; }

		public Items Item
		{
			get { return (Items)item_id; }
		}
	}
}
