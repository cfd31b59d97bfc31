/*
 * Describes one quest row and resolves its related data on demand. It finds its area through its
 * chapter, its main mission, its battle maps in order and its campaigns. Its open and unlocked
 * state come from the shared period and quest-clear checks in MasterData.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Quest : WebModelBase
	{
		public enum MultiTypes
		{
			SoloOnly = 0,
			Normal = 1,
			MultiOnly = 2
		}

		public int quest_id { get; set; }

		public int chapter_id { get; set; }

		public string name { get; set; }

		/// <summary>
		/// The enemies' level.
		/// </summary>
		public int level { get; set; }

		public int stamina { get; set; }

		public int main_mission_id { get; set; }

		public int map_group_id { get; set; }

		/// <summary>
		/// The map shown on victory.
		/// </summary>
		public int win_id { get; set; }

		public int base_hero_point { get; set; }

		public int multi_type { get; set; }

		public int multi_min_rank { get; set; }

		public int max_player { get; set; }

		public int open_quest_id { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }

		public MultiTypes MultiType
		{
			get { return (MultiTypes)multi_type; }
		}

		public int MaxPlayerCount
		{
			get { return max_player; }
		}

		public MasterData_Area Area
		{
			get
			{
				MasterData data = MonoSingleton<WebModelData>.GetInstance.MasterData;
				MasterData_Chapter chapter = data.Chapters.Find((MasterData_Chapter x) => x.chapter_id == chapter_id);
				// This gives null when no chapter has this chapter_id, and also when no area
				// matches the chapter's area_id.
				return chapter != null ? data.Areas.Find((MasterData_Area x) => x.area_id == chapter.area_id) : null;
			}
		}

		public MasterData_Quest_Mission QuestMission
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.QuestMissions.GetMissionForMissionID(main_mission_id); }
		}

		public List<MasterData_MapGroup> MapGroups
		{
			get
			{
				List<MasterData_MapGroup> maps = MonoSingleton<WebModelData>.GetInstance.MasterData.MapGroups.FindAll((MasterData_MapGroup x) => x.map_group_id == map_group_id);
				// Orders the maps by ascending sort, so sorts 2, 1 and 3 come out as 1, 2 and 3.
				maps.Sort((MasterData_MapGroup a, MasterData_MapGroup b) => a.sort - b.sort);
				return maps;
			}
		}

		public List<MasterData_Quest_Campaign> Campaigns
		{
			// Each read scans the campaign table and returns a new list, which is empty when the
			// quest has no campaigns.
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.QuestCampaigns.FindAll((MasterData_Quest_Campaign x) => x.quest_id == quest_id); }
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
