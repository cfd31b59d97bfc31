/*
 * Holds the player's cleared and in-progress challenges and finds a cleared one.
 */
using System.Collections.Generic;

namespace Models
{
	public class UserChallengeContainer : WebModelBase
	{
		public List<UserChallengeCleared> cleared { get; set; }

		public List<UserChallengeInfo> doing { get; set; }

		public UserChallengeContainer()
		{
			cleared = new List<UserChallengeCleared>();
			doing = new List<UserChallengeInfo>();
		}

		public UserChallengeCleared GetClearedChallenge(int challengeID)
		{
			// List.Find gives null on no match, and the first entry when an id repeats across
			// periods.
			return cleared.Find((UserChallengeCleared x) => x.challenge_id == challengeID);
		}
	}
}
