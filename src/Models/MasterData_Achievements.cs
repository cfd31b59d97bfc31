/*
 * Looks up one achievement row by its id, returning null when none matches.
 */
namespace Models
{
	public class MasterData_Achievements : MasterDataTable<AchievementModel>
	{
		public AchievementModel GetAchievementFromID(int id)
		{
			return Find((AchievementModel x) => x.id == id);
		}
	}
}
