/*
 * Returns every bonus row that shares a bonus_id, which together form the extras given with one
 * draw.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_GachaBonuses : MasterDataTable<MasterData_GachaBonus>
	{
		public List<MasterData_GachaBonus> GetBonusForBonusID(int bonusID)
		{
			return FindAll((MasterData_GachaBonus x) => x.bonus_id == bonusID);
		}
	}
}
