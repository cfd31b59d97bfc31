using System.Collections.Generic;

namespace Models
{
	public class MasterData_Periods : MasterDataTable<MasterData_Period>
	{
		public List<MasterData_Period> Periods
		{
			get { return Rows; }
		}

		/// <summary>
		/// True when one of the periods of that type and id contains now.
		/// </summary>
		public bool IsInAnyPeriod(int periodType, int periodID)
		{
			return Rows.Exists((MasterData_Period x) => x.period_type == periodType && x.period_id == periodID && MasterData.IsInPeriod(x.opened_at, x.closed_at));
		}
	}
}
