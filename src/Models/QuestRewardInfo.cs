namespace Models
{
	/// <summary>
	/// What a finished quest gave: coins, player exp and hero medal points.
	/// </summary>
	public class QuestRewardInfo : WebModelBase
	{
		public int coin { get; set; }

		public long exp { get; set; }

		public int point { get; set; }
	}
}
