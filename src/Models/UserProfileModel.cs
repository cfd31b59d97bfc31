namespace Models
{
	/// <summary>
	/// What other players see of a player; login_ts is the last login (server time).
	/// </summary>
	public class UserProfileModel : WebModelBase
	{
		public string view_id { get; set; }

		public string nickname { get; set; }

		public int login_ts { get; set; }
		// The player's leader card, shown in friend lists.
		public UserCard card { get; set; }
	}
}
