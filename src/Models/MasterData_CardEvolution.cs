/*
 * One card evolution row, naming the card that evolves, the card it becomes and the materials
 * listed for it.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_CardEvolution : WebModelBase, IMasterData_ObjectEvolution
	{
		public int evolution_id { get; set; }

		public int card_id { get; set; }

		public int after_card_id { get; set; }

		public List<RewardInfo> materials { get; set; }
	}
}
