/*
 * A player's record on one quest, by quest_id, with two counts.
 */
namespace Models
{
	public class UserQuestModel : WebModelBase
	{
		public int quest_id { get; set; }

		public int total_cnt { get; set; }

		public int win_cnt { get; set; }
	}
}
