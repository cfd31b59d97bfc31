using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the components that call a server API. A call with no answer shows the network error
/// dialog, which resets the game; a server's error code shows that code's message and the player
/// stays where they are; a success goes to OnApiSuccess.
/// </summary>
public class APIMonoBehaviour : MonoBehaviour
{
	protected Coroutine DoAPI(string path)
	{
		return DoAPI(path, null, false);
	}

	protected Coroutine DoAPI(string path, Hashtable data)
	{
		return DoAPI(path, data, false);
	}

	/// <summary>
	/// useLoading shows the loading icon until the answer. The coroutine ends after OnApiResult.
	/// </summary>
	protected Coroutine DoAPI(string path, Hashtable data, bool useLoading)
	{
		return StartCoroutine(DoAPI_IE(path, data, useLoading));
	}

	private IEnumerator DoAPI_IE(string path, Hashtable data, bool useLoading)
	{
		if (useLoading)
		{
			DialogManager.OpenDialog_LoadingIcon();
		}

		ApiConstants.RequestErrors requestError = ApiManager.NETWORK_ERROR;
		Hashtable result = null;
		yield return ApiManager.SendAPI(path, data, (code, answer) =>
		{
			requestError = code;
			result = answer;
		});

		if (useLoading)
		{
			DialogManager.CloseDialog_LoadingIcon();
		}
		OnApiResult(requestError, result);
	}

	protected virtual void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
		if (requestError == ApiConstants.RequestErrors.NO_ERROR)
		{
			OnApiSuccess(data);
		}
		else
		{
			Debug.LogError("API error : " + requestError);
			ReportError(requestError);
		}
	}

	/// <summary>
	/// An error code's message is localized under the code's name (ApiConstants.RequestErrors).
	/// </summary>
	protected static void ReportError(ApiConstants.RequestErrors requestError)
	{
		if (requestError == ApiManager.NETWORK_ERROR)
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_GENERIC_NETWORK"), ResetSceneController.ResetGame);
		}
		else
		{
			DialogManager.OpenDialog_OK(Localization.Get(requestError.ToString()));
		}
	}

	protected virtual void OnApiSuccess(Hashtable data)
	{
	}
}
