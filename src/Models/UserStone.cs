/*
 * A stone the player holds; id is the stone id used for the lookup.
 */
namespace Models
{
	public class UserStone : WebModelBase
	{
		public int id { get; set; }

		public int num { get; set; }

		public MasterData_Stone Stone
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(id); }
		}
	}
}
