/*
 * Downloads a text file named from the platform folder and version, and stores its body as the
 * bundle URI in GameConfig. RefreshBundleURL returns the coroutine for callers to yield on, after
 * which they read IsURLSet. IsRefreshing keeps a second run from starting meanwhile, and that call
 * returns null.
 */
using UnityEngine;
using System.Collections;

public class BundleURLController : MonoBehaviour
{
	public bool IsURLSet
	{
		get;
		private set;
	}

	public bool IsRefreshing
	{
		get;
		private set;
	}

	public Coroutine RefreshBundleURL()
	{
		if(!IsRefreshing)
		{
			IsURLSet = false;
			return StartCoroutine(RefreshBundleURL_IE());
		}
		return null;
	}

	private IEnumerator RefreshBundleURL_IE()
	{
		IsURLSet = false;
		IsRefreshing = true;

		string platform = AssetBundleManager.GetCurrentPlatformFolderName();
		string version = "1.0.6";

		if(!IsURLSet)
		{
			yield return DoProcess_IE(platform, version);
		}

		IsRefreshing = false;

		yield break;
	}

	private IEnumerator DoProcess_IE(string platform, string version)
	{
		string bundleURL = string.Format("{0}{1}.{2}.txt", "https://init.game-api.example/", platform, version);

		System.Uri uri = new System.Uri(bundleURL);

		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(uri, false, true,
		                                                        null);
		request.Send();
		yield return StartCoroutine(request);

		// Zero bytes, no response or a non-success status all count as failure. IsURLSet then
		// stays false and the dialog's OK resets the game.
		if(request.Downloaded <= 0 ||
		   request.Response == null ||
		   !request.Response.IsSuccess)
		{
			if(request.Exception != null)
			{
				Debug.LogError("" + request.Exception.Message);
			}
			else
			{
				Debug.LogError("Request error in BundleURLController");
			}

			string dialogMessage = Localization.Get("ERROR_MSG_GENERIC_NETWORK");
			DialogManager.OpenDialog_OK(dialogMessage, ResetSceneController.ResetGame);
		}
		else
		{
			string text = request.Response.DataAsText;
			GameConfig.SetBundleURI(text);
			IsURLSet = true;
		}
	}
}
