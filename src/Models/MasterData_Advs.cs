/*
 * Holds the adv rows, exposing the loaded list and a lookup by adv_id that returns null when none
 * matches.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Advs : MasterDataTable<MasterData_Adv>
	{
		public List<MasterData_Adv> Advs
		{
			get { return Rows; }
		}

		public MasterData_Adv GetADVForID(int advID)
		{
			return Find((MasterData_Adv x) => x.adv_id == advID);
		}
	}
}
