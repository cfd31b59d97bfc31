/*
 * Requests the top banner JSON array and stores a banner model in GameConfig. IsBannerChecked
 * turns true once DoProcess ends, whatever its outcome. Request errors open a dialog whose OK
 * resets the game.
 */
using UnityEngine;
using System.Collections;
using BestHTTP;
using Models;

public class TopBannerCheckController : JSONArrayMonoBehaviour
{
	public bool IsBannerChecked
	{
		get;
		private set;
	}

	public Coroutine DoTopBannerCheck()
	{
		IsBannerChecked = false;
		return StartCoroutine(DoTopBannerCheck_IE());
	}

	private IEnumerator DoTopBannerCheck_IE()
	{
		yield return DoProcess(GameConfig.URL_TOP_BANNER_DATA, false);
		IsBannerChecked = true;
	}

	protected override void OnSuccess(ArrayList data)
	{
		base.OnSuccess(data);

		if(data != null)
		{
			Models.TopBannerModel newTopBannerModel = new TopBannerModel();
			if(data.Count > 0)
			{
				// Only the last entry is used. An empty array still stores a new model, with image
				// and url not assigned here.
				Hashtable topBannerHashtable = data[data.Count - 1] as Hashtable;
				newTopBannerModel.image = (string)topBannerHashtable["image"];
				newTopBannerModel.url = (string)topBannerHashtable["url"];
			}
			SetTopBannerData(newTopBannerModel);
		}
		else
		{
			OnCheckFailed();
		}
	}

	private void SetTopBannerData(Models.TopBannerModel newTopBannerModel)
	{
		GameConfig.SetTopBannerData(newTopBannerModel);
	}
	
	private void OnCheckFailed()
	{

	}

	protected override void OnError(string requestError)
	{
		DialogManager.OpenDialog_OK(requestError, ResetSceneController.ResetGame);
	}

}
