/*
 * Describes one chapter row. Its banner texture path is built from banner_id, and its advs are
 * gathered from the adv table by chapter_id. Its open and unlocked state come from MasterData
 * checks, and whether it is new comes from the user's quest records.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Chapter : WebModelBase
	{
		public int chapter_id { get; set; }

		public int area_id { get; set; }

		public string chapter_name { get; set; }

		public string description { get; set; }

		public int banner_id { get; set; }

		public int open_quest_id { get; set; }

		public long opened_at { get; set; }

		public long closed_at { get; set; }

		public string Banner
		{
			get { return string.Format("Textures/ChapterBanner/banner_{0}", banner_id); }
		}

		public List<MasterData_Adv> Advs
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.FindAll((MasterData_Adv x) => x.chapter_id == chapter_id); }
		}

		public bool IsOpen
		{
			get { return MasterData.IsInPeriod(opened_at, closed_at); }
		}

		public bool IsUnlocked
		{
			get { return MasterData.IsQuestCleared(open_quest_id); }
		}

		/// <summary>
		/// New while none of its quests has been played.
		/// </summary>
		public bool IsNew()
		{
			// Gathers every quest of this chapter from the quest table.
			List<MasterData_Quest> quests = MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.FindAll((MasterData_Quest x) => x.chapter_id == chapter_id);
			// TrueForAll is true on an empty list, so a chapter with no quests always counts as
			// new.
			return quests.TrueForAll((MasterData_Quest x) => MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserQuestFromQuestID(x.quest_id) == null);
		}
	}
}
