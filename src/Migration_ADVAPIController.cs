/*
 * Fetches the player's ADV history IDs and marks each one found in master data as read in
 * PlayerPrefs. IDs with no master entry are skipped, and each element must be a boxed long for the
 * cast.
 */
using System.Collections;
using UnityEngine;
using BestHTTP;

public class Migration_ADVAPIController : APIMonoBehaviour
{
	public bool IsSuccess
	{
		get;
		private set;
	}

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		return DoAPI("quest/adv_history");
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);

		IsSuccess = true;
		if(data.ContainsKey("adv"))
		{
			ArrayList advIDs = data["adv"] as ArrayList;
			for(int i = 0; i < advIDs.Count; i++)
			{
				int advID = (int)(long)advIDs[i];
				Models.MasterData_Adv adv = MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.GetADVForID(advID);
				if(adv != null)
				{
					PlayerPrefsHelper.SetADVRead(adv);
				}
			}
		}
	}
}
