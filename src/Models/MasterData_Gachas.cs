/*
 * Holds the gacha rows and exposes the loaded list as Gachas.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Gachas : MasterDataTable<MasterData_Gacha>
	{
		public List<MasterData_Gacha> Gachas
		{
			get { return Rows; }
		}
	}
}
