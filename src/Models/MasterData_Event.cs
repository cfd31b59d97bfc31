using System;

namespace Models
{
	/// <summary>
	/// An event runs from opened_at to closed_at; its rewards can still be claimed until
	/// deleted_at.
	/// </summary>
	public class MasterData_Event : WebModelBase
	{
		public int event_id { get; set; }

		public int type { get; set; }

		public string name { get; set; }

		public string bgm_id { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }

		public long deleted_at { get; set; }

		public DateTime ClosedDate
		{
			get { return ApiManager.ConvertTimes(closed_at); }
		}

		public DateTime DeleteDate
		{
			get { return ApiManager.ConvertTimes(deleted_at); }
		}

		public bool IsValid
		{
			get { return MasterData.IsInPeriod(opened_at, closed_at); }
		}

		public bool IsOffsetDate
		{
			get { return MasterData.IsInPeriod(closed_at, deleted_at); }
		}
	}
}
