namespace Models
{
	/// <summary>
	/// What buying a shop gives.
	/// </summary>
	public class MasterData_ShopObject : WebModelBase, IRewardInfo
	{
		public int shop_id { get; set; }

		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }

		/// <summary>
		/// For a card: the range of level and luck it is given at.
		/// </summary>
		public int min_level { get; set; }

		public int max_level { get; set; }

		public int min_luck { get; set; }

		public int max_luck { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
