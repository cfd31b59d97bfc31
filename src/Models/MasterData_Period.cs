namespace Models
{
	/// <summary>
	/// When something is on sale: period_type 1 is a gacha, 2 a shop; period_id is its id.
	/// </summary>
	public class MasterData_Period : WebModelBase
	{
		public int period_type { get; set; }

		public int period_id { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }
	}
}
