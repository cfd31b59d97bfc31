namespace Models
{
	/// <summary>
	/// A player level: the experience needed for the next one and what the level allows.
	/// </summary>
	public class MasterData_UserLevel : WebModelBase
	{
		public int level { get; set; }

		public long required_exp { get; set; }

		public int max_stamina { get; set; }

		public int max_deck_num { get; set; }

		public int max_friend_num { get; set; }
	}
}
