/*
 * Collects the evolution rows for one gadget, typed as IMasterData_ObjectEvolution like card
 * evolutions, and returns an empty list when none match.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_GadgetEvolutions : MasterDataTable<MasterData_GadgetEvolution>
	{
		public List<IMasterData_ObjectEvolution> GetGadgetEvolutionsForGadgetIDAsItem(int gadgetID)
		{
			return FindAll((MasterData_GadgetEvolution x) => x.gadget_id == gadgetID).ConvertAll((MasterData_GadgetEvolution x) => (IMasterData_ObjectEvolution)x);
		}
	}
}
