namespace Models
{
	/// <summary>
	/// A time-limited boost on a quest, of val while now is within opened_at and closed_at.
	/// </summary>
	public class MasterData_Quest_Campaign : WebModelBase
	{
		public int quest_id { get; set; }

		public QuestCampaignType type { get; set; }

		public float val { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }
	}
}
