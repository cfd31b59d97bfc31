/*
 * Filters the area rows by their AreaTypes value, returning an empty list when none match.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Areas : MasterDataTable<MasterData_Area>
	{
		public List<MasterData_Area> GetAreasForType(MasterData_Area.AreaTypes areaType)
		{
			return FindAll((MasterData_Area x) => x.AreaType == areaType);
		}
	}
}
