namespace Models
{
	/// <summary>
	/// How many of an item the player holds; for event points total is all ever gathered.
	/// </summary>
	public class UserItemInfo : WebModelBase
	{
		public int id { get; set; }

		public int num { get; set; }

		public int total { get; set; }

		public MasterData_Item.Items ItemID
		{
			get { return (MasterData_Item.Items)id; }
		}
	}
}
