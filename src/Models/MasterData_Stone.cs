namespace Models
{
	public class MasterData_Stone : WebModelBase
	{
		public int stone_id { get; set; }

		public string name { get; set; }

		/// <summary>
		/// The most a player can hold; 0 for no limit.
		/// </summary>
		public long limit_num { get; set; }
	}
}
