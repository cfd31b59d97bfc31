/*
 * Downloads a JSON document over HTTP in a coroutine and hands the decoded Hashtable to OnSuccess,
 * or a localized network error message to OnError; both are virtual and by default forward to the
 * public callbacks. IsProcessingRequest is set for the whole coroutine, so only one download per
 * component runs at a time, and an optional loading dialog is opened and closed around the
 * request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JSONMonoBehaviour : MonoBehaviour
{
	/// <summary>
	/// Exclusive upper bound for the random query value, so the appended number falls in 0 to
	/// 9999998.
	/// </summary>
	const int maxRandValueForURL = 9999999;
	
	public bool IsProcessingRequest { get; private set; }

	public System.Action<string> OnErrorEvent;
	public System.Action<Hashtable> OnSuccessEvent;
	
	/// <summary>
	/// Same as DoProcess(fileURL, true), so the loading dialog is shown.
	/// </summary>
	public Coroutine DoProcess(string fileURL)
	{
		return DoProcess(fileURL, true);
	}

	/// <summary>
	/// Returns null and starts nothing while a previous request is still running; otherwise the
	/// returned Coroutine can be yielded on to wait for the callbacks.
	/// </summary>
	public Coroutine DoProcess(string fileURL, bool useLoading)
	{
		if (!this.IsProcessingRequest)
		{
			return StartCoroutine(DoProcess_IE(fileURL, useLoading));
		}

		return null;
	}
	
	IEnumerator DoProcess_IE(string fileURL, bool useLoading)
	{
		this.IsProcessingRequest = true;

		if (useLoading)
		{
			DialogManager.OpenDialog_LoadingIcon();
		}

		// A random value is appended as the query parameter r so the URL differs between calls,
		// e.g. "data.json" becomes "data.json?r=4821337".
		fileURL = string.Format("{0}?r={1}", fileURL, UnityEngine.Random.Range(0, maxRandValueForURL));

		var uri = new Uri(fileURL);
		
		// Create a new request without keep-alive and with caching disabled
		var request = new BestHTTP.HTTPRequest(uri, false, true, null);
		
		// Send the request
		request.Send();
		
		// Wait while the plugin downloads the resource
		yield return StartCoroutine(request);
		
		// Nothing wrong happened, the download process is successful
		if (request.Downloaded > 0 && request.Response != null && request.Exception == null)
		{
			string rawString = request.Response.DataAsText;
			
			Hashtable json = HTTP.JsonSerializer.Decode<Hashtable>(rawString);
			
			OnSuccess(json);
		}
		
		// An error happened
		else
		{
			if (request.Exception != null)
				Debug.LogError("Error in JSON DL : " + request.Exception.Message);
			else
				Debug.LogError("Error in JSON DL: unknown connection error");
			
			// Do error callback here
			OnError(Localization.Get("ERROR_MSG_GENERIC_NETWORK"));
		}
		
		if (useLoading)
		{
			DialogManager.CloseDialog_LoadingIcon();
		}
		
		// Cleared only at the end of the coroutine, after the callbacks, so DoProcess keeps
		// refusing new requests until the success or error handler has run.
		this.IsProcessingRequest = false;
	}
	
	protected virtual void OnError(string requestError)
	{
		if (this.OnErrorEvent != null)
		{
			this.OnErrorEvent(requestError);
		}
	}
	
	protected virtual void OnSuccess(Hashtable data)
	{
		if (this.OnSuccessEvent != null)
		{
			this.OnSuccessEvent(data);
		}
	}
}
