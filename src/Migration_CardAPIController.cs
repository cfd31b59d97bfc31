/*
 * Fetches the player's card IDs and, for each one found in master data, records it in PlayerPrefs
 * as obtained and not new. IDs without a master entry are skipped.
 */
using System.Collections;
using UnityEngine;
using BestHTTP;

public class Migration_CardAPIController : APIMonoBehaviour
{
	public bool IsSuccess
	{
		get;
		private set;
	}

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		return DoAPI("card/list");
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);

		IsSuccess = true;
		if(data.ContainsKey("card"))
		{
			ArrayList cardIDs = data["card"] as ArrayList;
			for(int i = 0; i < cardIDs.Count; i++)
			{
				// Elements must be boxed longs; any other boxed type makes the cast throw.
				int cardID = (int)(long)cardIDs[i];
				Models.MasterData_Card card = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(cardID);
				if(card != null)
				{
					PlayerPrefsHelper.SetCardObtained(card);
					PlayerPrefsHelper.SetCardNotNew(card);
				}
			}
		}
	}
}
