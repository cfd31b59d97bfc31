/*
 * Master table of quests: gives its rows as Quests and finds one quest by quest_id.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Quests : MasterDataTable<MasterData_Quest>
	{
		public List<MasterData_Quest> Quests
		{
			get { return Rows; }
		}

		public MasterData_Quest GetQuestForID(int questID)
		{
			return Find((MasterData_Quest x) => x.quest_id == questID);
		}
	}
}
