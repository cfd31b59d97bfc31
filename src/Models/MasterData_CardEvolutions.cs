/*
 * Collects the evolution rows for one card and returns them typed as IMasterData_ObjectEvolution,
 * the same type gadget evolutions use.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_CardEvolutions : MasterDataTable<MasterData_CardEvolution>
	{
		public List<IMasterData_ObjectEvolution> GetCardEvolutionsForCardIDAsItem(int cardID)
		{
			return FindAll((MasterData_CardEvolution x) => x.card_id == cardID).ConvertAll((MasterData_CardEvolution x) => (IMasterData_ObjectEvolution)x);
		}
	}
}
