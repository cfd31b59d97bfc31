/*
 * Looks up a quest objective row by its mission_id.
 */
namespace Models
{
	public class MasterData_QuestMissions : MasterDataTable<MasterData_Quest_Mission>
	{
		public MasterData_Quest_Mission GetMissionForMissionID(int missionID)
		{
			return Find((MasterData_Quest_Mission x) => x.mission_id == missionID);
		}
	}
}
