using System.Collections.Generic;
using Models;

/// <summary>
/// The challenges' state on this device: rewards received, and the weekly start-over of the
/// periodic ones, which follows the reset timestamp kept in PlayerPrefsHelper.
/// </summary>
public class ChallengeManager : MonoSingleton<ChallengeManager>
{
	private const long Day = 24 * 60 * 60;

	/// <summary>
	/// The reward was received: the challenge is done and no longer waits to be claimed.
	/// </summary>
	public void SetChallengeCompleted(int challengeID)
	{
		MasterData_Challenge challenge = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(challengeID);
		if (challenge != null)
		{
			challenge.IsCompleted = true;
		}
		MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.cleared.RemoveAll(x => x.challenge_id == challengeID);
	}

	/// <summary>
	/// A reset stored before this week's start (Monday 0:00, server time) starts the periodic
	/// challenges over, and the reset is stored anew.
	/// </summary>
	public void CheckWeeklyReset()
	{
		long now = ApiManager.GetCurrentServerTimeStamp();
		// The unix epoch fell on a Thursday, three days after a Monday.
		long weekStart = now - (now + 3 * Day) % (7 * Day);
		if (PlayerPrefsHelper.GetWeeklyChallengeResetTS() >= weekStart)
		{
			return;
		}
		foreach (MasterData_Challenge challenge in MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges)
		{
			if (challenge.IsPeriodic)
			{
				challenge.IsCompleted = false;
			}
		}
		PlayerPrefsHelper.SetWeeklyChallengeResetTS(now);
	}

	/// <summary>
	/// The challenges outside events whose reward is not received yet, in their sort order.
	/// </summary>
	public List<MasterData_Challenge> GetChallengeList()
	{
		List<MasterData_Challenge> list = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges.FindAll(x => x.event_id == 0 && !x.IsCompleted);
		list.Sort((a, b) => a.sort - b.sort);
		return list;
	}
}
