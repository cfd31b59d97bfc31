/*
 * Describes one area row. Its raw type code is cast to AreaTypes, and its chapters are gathered
 * from the chapter table by area_id. Its open and unlocked state come from the shared period and
 * quest-clear checks in MasterData.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Area : WebModelBase
	{
		public enum AreaTypes
		{
			None = 0,
			Story = 1,
			Event = 2
		}

		public int area_id { get; set; }

		public int area_type { get; set; }

		public int event_id { get; set; }

		public int bg_id { get; set; }

		public string name { get; set; }

		public int open_quest_id { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }

		/// <summary>
		/// Set by the area list: the number shown for the area.
		/// </summary>
		public int EpisodeNumber { get; set; }

		/// <summary>
		/// An area_type outside 0 to 2 casts to an unnamed AreaTypes value instead of failing.
		/// </summary>
		public AreaTypes AreaType
		{
			get { return (AreaTypes)area_type; }
		}

		public AreaTypes NetworkAreaType
		{
			get { return AreaType; }
		}

		public List<MasterData_Chapter> Chapters
		{
			// Each read scans every chapter row and returns a new list, so changing the result
			// leaves the table as it is.
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Chapters.Chapters.FindAll((MasterData_Chapter x) => x.area_id == area_id); }
		}

		public bool IsOpen
		{
			get { return MasterData.IsInPeriod(opened_at, closed_at); }
		}

		public bool IsUnlocked
		{
			get { return MasterData.IsQuestCleared(open_quest_id); }
		}
	}
}
