using System.Collections;
using UnityEngine;

/// <summary>
/// Calls any API path for its listeners: every result, error codes included, goes to
/// OnReceivedApiResult. A request with no answer shows the network error dialog, which resets the
/// game; an error code shows its own message first, so a listener may tell it in its own words.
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
		if (requestError != ApiConstants.RequestErrors.NO_ERROR && requestError != ApiManager.NETWORK_ERROR)
		{
			ReportError(requestError);
		}
		if (OnReceivedApiResult != null)
		{
			OnReceivedApiResult(requestError, data);
		}

		if (requestError == ApiManager.NETWORK_ERROR)
		{
			ReportError(requestError);
		}
	}
}
