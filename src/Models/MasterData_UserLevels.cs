/*
 * Master table of player levels; finds the row for one level.
 */
namespace Models
{
	public class MasterData_UserLevels : MasterDataTable<MasterData_UserLevel>
	{
		public MasterData_UserLevel GetUserLevelForLevel(int level)
		{
			return Find((MasterData_UserLevel x) => x.level == level);
		}
	}
}
