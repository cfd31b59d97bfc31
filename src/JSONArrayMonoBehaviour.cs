/*
 * Downloads a JSON array from a URL, one download at a time per component, optionally behind the
 * loading dialog. The decoded ArrayList goes to OnSuccess, or a localized network message goes to
 * OnError; subclasses override both.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// JSONMonoBehaviour for a JSON file whose top level is an array.
/// </summary>
public class JSONArrayMonoBehaviour : MonoBehaviour
{
	const int maxRandValueForURL = 9999999;

	private bool isProcessingRequest;

	/// <summary>
	/// Returns null and starts nothing while a download is still running, so a caller yielding on
	/// the result continues at once.
	/// </summary>
	public Coroutine DoProcess(string fileURL, bool useLoading)
	{
		if (!isProcessingRequest)
		{
			return StartCoroutine(DoProcess_IE(fileURL, useLoading));
		}

		return null;
	}

	IEnumerator DoProcess_IE(string fileURL, bool useLoading)
	{
		isProcessingRequest = true;

		if (useLoading)
		{
			DialogManager.OpenDialog_LoadingIcon();
		}

		// A random query value from 0 to maxRandValueForURL - 1 makes each request URL differ.
		fileURL = string.Format("{0}?r={1}", fileURL, UnityEngine.Random.Range(0, maxRandValueForURL));

		// Without keep-alive and with caching disabled
		var request = new BestHTTP.HTTPRequest(new Uri(fileURL), false, true, null);
		request.Send();
		yield return StartCoroutine(request);

		if (request.Downloaded > 0 && request.Response != null && request.Exception == null)
		{
			OnSuccess(HTTP.JsonSerializer.Decode<ArrayList>(request.Response.DataAsText));
		}
		else
		{
			Debug.LogError("Error in JSON DL : " + (request.Exception != null ? request.Exception.Message : "unknown connection error"));
			OnError(Localization.Get("ERROR_MSG_GENERIC_NETWORK"));
		}

		if (useLoading)
		{
			DialogManager.CloseDialog_LoadingIcon();
		}

		isProcessingRequest = false;
	}

	protected virtual void OnError(string requestError)
	{
	}

	protected virtual void OnSuccess(ArrayList data)
	{
	}
}
