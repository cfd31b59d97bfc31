namespace Models
{
	/// <summary>
	/// A challenge in progress: count is how far the player is.
	/// </summary>
	public class UserChallengeInfo : WebModelBase
	{
		public int challenge_id { get; set; }

		public int count { get; set; }

		public MasterData_Challenge Challenge
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(challenge_id); }
		}

		public bool IsCleared
		{
			get { return Challenge != null && count >= Challenge.count; }
		}
	}
}
