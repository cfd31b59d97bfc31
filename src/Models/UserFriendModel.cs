namespace Models
{
	/// <summary>
	/// Another player in the friend list: follow when the player follows them, follower when they
	/// follow the player.
	/// </summary>
	public class UserFriendModel : WebModelBase
	{
		public enum UserState
		{
			None,
			Follow,
			Follower,
			FollowEachOther
		}

		public UserProfileModel user { get; set; }

		public bool follow { get; set; }

		public bool follower { get; set; }

		public UserState GetUserState
		{
			get
			{
				if (follow)
				{
					return follower ? UserState.FollowEachOther : UserState.Follow;
				}
				return follower ? UserState.Follower : UserState.None;
			}
		}

		public void Follow()
		{
			follow = true;
		}

		public void UnFollow()
		{
			follow = false;
		}
	}
}
