/*
 * Asks the server whether this device ID already has an account. After yielding on LaunchAPI,
 * callers read IsExistDevice: 0 when the request fails or the reply lacks "result", otherwise the
 * server's value converted to int.
 */
using System.Collections;
using UnityEngine;
using BestHTTP;

public class DeviceCheckAPIController : APIMonoBehaviour
{
	public bool IsSuccess
	{
		get;
		private set;
	}

	public bool IsCanceled
	{
		get;
		set;
	}

	public int IsExistDevice
	{
		get;
		private set;
	}

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		IsCanceled = false;
		IsExistDevice = 0;

		Hashtable post = new Hashtable();
		post.Add("uuid", DeviceIDManager.GetDeviceID());
		return DoAPI("service/device", post);
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);

		IsSuccess = true;

		if(data.ContainsKey("result"))
		{
			IsExistDevice = System.Convert.ToInt32(data["result"]);
		}
	}
}
