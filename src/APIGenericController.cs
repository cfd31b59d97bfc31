using System.Collections;
using UnityEngine;

/// <summary>
/// Calls any API path for its listeners: every result, error codes included, goes to
/// OnReceivedApiResult. Only a request with no answer shows the network error dialog, which
/// resets the game.
/// </summary>
public class APIGenericController : APIMonoBehaviour
{
	public event System.Action<ApiConstants.RequestErrors, Hashtable> OnReceivedApiResult;

	public Coroutine LaunchRequest(string path, Hashtable data)
	{
		return DoAPI(path, data, false);
	}

	public Coroutine LaunchRequest(string path, Hashtable data, bool useLoading)
	{
		return DoAPI(path, data, useLoading);
	}

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
		if (OnReceivedApiResult != null)
		{
			OnReceivedApiResult(requestError, data);
		}

		if (requestError == ApiManager.NETWORK_ERROR)
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), ResetSceneController.ResetGame);
		}
	}
}
