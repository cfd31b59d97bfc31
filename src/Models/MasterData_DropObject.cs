namespace Models
{
	/// <summary>
	/// One object dropped in a quest.
	/// </summary>
	public class MasterData_DropObject : WebModelBase, IRewardInfo
	{
		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
