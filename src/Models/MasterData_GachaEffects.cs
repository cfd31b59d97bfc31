/*
 * Holds the gacha effect rows and exposes the loaded list as GachaEffects.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_GachaEffects : MasterDataTable<MasterData_GachaEffect>
	{
		public List<MasterData_GachaEffect> GachaEffects
		{
			get { return Rows; }
		}
	}
}
