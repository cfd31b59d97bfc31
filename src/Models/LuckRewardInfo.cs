using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// The luck rewards of one player of the quest, by view_id.
	/// </summary>
	public class LuckRewardInfo : WebModelBase
	{
		public string view_id { get; set; }

		public List<RewardInfo> reward { get; set; }
	}
}
