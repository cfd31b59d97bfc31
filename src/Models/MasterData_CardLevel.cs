namespace Models
{
	/// <summary>
	/// The experience needed to go from level to level + 1, for one level_type of cards and gadgets.
	/// </summary>
	public class MasterData_CardLevel : WebModelBase
	{
		public int level_type { get; set; }

		public int level { get; set; }

		public int exp { get; set; }
	}
}
