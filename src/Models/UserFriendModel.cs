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

		/// <summary>
		/// state is UserInfos.FollowingState: 1 follow, 2 follower, 3 both.
		/// </summary>
		public static UserFriendModel GenerateFromPlayerInfo(PlayerInfoModel player, int state)
		{
			UserFriendModel model = new UserFriendModel();
			model.user = new UserProfileModel { view_id = player.view_id, nickname = player.nickname, card = player.characters.Count > 0 ? player.characters[0] as UserCard : null };
			model.follow = state == 1 || state == 3;
			model.follower = state >= 2;
			return model;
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
