using System.Collections.Generic;

namespace Models
{
	public class MasterData_Challenge : WebModelBase
	{
		public int challenge_id { get; set; }

		public int event_id { get; set; }

		public int type_id { get; set; }

		public long count { get; set; }

		public string name { get; set; }

		public string description { get; set; }

		public int sort { get; set; }

		/// <summary>
		/// Non-zero for weekly challenges, which start over each period.
		/// </summary>
		public int periodic { get; set; }

		public bool IsPeriodic
		{
			get { return periodic != 0; }
		}

		public List<MasterData_ChallengeReward> ChallengeRewards
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.ChallengeRewards.FindAll((MasterData_ChallengeReward x) => x.challenge_id == challenge_id); }
		}

		/// <summary>
		/// Reached, with its reward not yet received.
		/// </summary>
		public bool IsCleared
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.GetClearedChallenge(challenge_id) != null; }
		}

		/// <summary>
		/// Reached and its reward received; kept on this device.
		/// </summary>
		public bool IsCompleted
		{
			get { return PlayerPrefsHelper.IsChallengeCompleted(this); }
			set { PlayerPrefsHelper.SetChallengeCompleted(this, value); }
		}
	}
}
