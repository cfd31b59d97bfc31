/*
 * One gadget evolution row, naming the gadget that evolves, the gadget it becomes and the
 * materials listed for it.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_GadgetEvolution : WebModelBase, IMasterData_ObjectEvolution
	{
		public int evolution_id { get; set; }

		public int gadget_id { get; set; }

		public int after_gadget_id { get; set; }

		public List<RewardInfo> materials { get; set; }
	}
}
