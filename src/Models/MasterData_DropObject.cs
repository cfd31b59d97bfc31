namespace Models
{
	/// <summary>
	/// One object dropped in a quest.
	/// </summary>
	public class MasterData_DropObject : RewardInfo
	{
	}
}
