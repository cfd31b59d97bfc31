namespace Models
{
	/// <summary>
	/// One way to draw a gacha: draw_count draws for consume_num of the item consume_item_id.
	/// </summary>
	public class MasterData_GachaPrice : WebModelBase
	{
		public int gacha_id { get; set; }

		public int draw_count { get; set; }

		public int consume_item_id { get; set; }

		public int consume_num { get; set; }

		public int bonus_id { get; set; }

		public MasterData_Item.Items ConsumeItem
		{
			get { return (MasterData_Item.Items)consume_item_id; }
		}

		public MasterData_GachaPrice Clone()
		{
			return (MasterData_GachaPrice)MemberwiseClone();
		}
	}
}
