namespace Models
{
	/// <summary>
	/// A present waiting in the present box; create_at is when it was sent (server time).
	/// </summary>
	public class UserPresentModel : WebModelBase, IRewardInfo
	{
		public int id { get; set; }

		public string title { get; set; }

		public string message { get; set; }

		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }

		public long create_at { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
