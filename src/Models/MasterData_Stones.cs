/*
 * Master table of stones; finds one stone by stone_id.
 */
namespace Models
{
	public class MasterData_Stones : MasterDataTable<MasterData_Stone>
	{
		public MasterData_Stone GetStoneForStoneID(int stoneID)
		{
			return Find((MasterData_Stone x) => x.stone_id == stoneID);
		}
	}
}
