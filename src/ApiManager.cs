using System;
using System.Collections;
using System.Text;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Sends the server API requests: POST {api base}{path} with the data as JSON, answered by
/// { "error": code, "server_time": unix seconds, ...data }. The session from user/login goes
/// along in the X-Session header. The last server time is kept to give the current one.
/// </summary>
public class ApiManager : MonoSingleton<ApiManager>
{
	/// <summary>
	/// The code given to a request that got no answer.
	/// </summary>
	public const ApiConstants.RequestErrors NETWORK_ERROR = (ApiConstants.RequestErrors)(-1);

	private static long lastServerTime;
	private static float lastServerTimeAt;

	private int lastRequestID;

	public event Action<int, ApiConstants.RequestErrors, Hashtable> OnApiResultEvent;

	/// <summary>
	/// Sends a request whose result comes through OnApiResultEvent with the returned id.
	/// </summary>
	public int PushAPI(string path, Hashtable data)
	{
		int requestID = ++lastRequestID;
		SendAPI(path, data, (requestError, result) =>
		{
			if (OnApiResultEvent != null)
			{
				OnApiResultEvent(requestID, requestError, result);
			}
		});
		return requestID;
	}

	/// <summary>
	/// Sends one request; onResult gets the error code and the whole answer (null without an
	/// answer). The returned request can be yielded on until it is done.
	/// </summary>
	public static HTTPRequest SendAPI(string path, Hashtable data, Action<ApiConstants.RequestErrors, Hashtable> onResult)
	{
		HTTPRequest request = new HTTPRequest(new Uri(GameConfig.ApiURL + path), HTTPMethods.Post, (HTTPRequest req, HTTPResponse response) =>
		{
			Hashtable result = null;
			if (response != null && response.IsSuccess)
			{
				result = HTTP.JsonSerializer.Decode<Hashtable>(response.DataAsText);
			}
			if (result == null || !result.ContainsKey("error"))
			{
				Debug.LogError("No answer from API : " + path);
				onResult(NETWORK_ERROR, null);
				return;
			}
			if (result.ContainsKey("server_time"))
			{
				lastServerTime = Convert.ToInt64(result["server_time"]);
				lastServerTimeAt = Time.realtimeSinceStartup;
			}
			onResult((ApiConstants.RequestErrors)Convert.ToInt32(result["error"]), result);
		});
		request.RawData = Encoding.UTF8.GetBytes(HTTP.JsonSerializer.Encode(data != null ? data : new Hashtable()));
		request.SetHeader("Content-Type", "application/json");
		string session = MonoSingleton<WebModelData>.GetInstance.UserInfos.session;
		if (!string.IsNullOrEmpty(session))
		{
			request.SetHeader("X-Session", session);
		}
		return request.Send();
	}

	/// <summary>
	/// The last server time plus the time run since; the device clock until a first answer.
	/// </summary>
	public static long GetCurrentServerTimeStamp()
	{
		if (lastServerTime == 0)
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
		return lastServerTime + (long)(Time.realtimeSinceStartup - lastServerTimeAt);
	}

	public static DateTime GetCurrentServerTime()
	{
		return UnixTimeStampToDateTime(GetCurrentServerTimeStamp());
	}

	public static string GetCurrentServerTimeInLocalTimezoneString()
	{
		return GetCurrentServerTime().ToLocalTime().ToString();
	}

	/// <summary>
	/// A unix time as a UTC date.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(long timeStamp)
	{
		return DateTimeOffset.FromUnixTimeSeconds(timeStamp).UtcDateTime;
	}

	/// <summary>
	/// A unix time as a date in the device's time zone, for display.
	/// </summary>
	public static DateTime ConvertTimes(long timeStamp)
	{
		return UnixTimeStampToDateTime(timeStamp).ToLocalTime();
	}
}
