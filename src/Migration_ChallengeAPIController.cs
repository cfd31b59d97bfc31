/*
 * Fetches the player's finished challenge IDs and flags the matching master data challenges as
 * completed, then saves the current server timestamp as the weekly reset point.
 */
using System.Collections;
using UnityEngine;
using BestHTTP;

public class Migration_ChallengeAPIController : APIMonoBehaviour
{
	public bool IsSuccess
	{
		get;
		private set;
	}

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		return DoAPI("challenge/info");
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);

		IsSuccess = true;
		if(data.ContainsKey("finished"))
		{
			ArrayList completedChallengeIds = data["finished"] as ArrayList;
			int i;
			for(i = 0; i < completedChallengeIds.Count; i++)
			{
				int challengeID = (int)(long)completedChallengeIds[i];
				Models.MasterData_Challenge challenge = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(challengeID);
				if(challenge != null)
				{
					challenge.IsCompleted = true;
				}
			}

			// Saved only when the reply has a "finished" list, even an empty one. IDs without a
			// master entry were skipped above.
			long currentTS = ApiManager.GetCurrentServerTimeStamp();
			PlayerPrefsHelper.SetWeeklyChallengeResetTS(currentTS);
		}
	}
}
