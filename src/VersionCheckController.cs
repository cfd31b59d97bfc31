using UnityEngine;
using System.Collections;
using BestHTTP;
using System;
using Models;

public class VersionCheckController : JSONMonoBehaviour
{
	public bool IsVersionChecked
	{
		get;
		private set;
	}

	public bool IsInMaintenance
	{
		get;
		private set;
	}

	public Coroutine DoVersionCheck(bool useLoading)
	{
		IsVersionChecked = false;
		IsInMaintenance = false;

		return StartCoroutine(DoVersionCheck_IE(useLoading));
	}

	private IEnumerator DoVersionCheck_IE(bool useLoading)
	{
		GameConfig.ResetConfig();
		yield return DoProcess("https://init.game-api.example/android.init.json", useLoading);
		yield break;
	}

	private void SetVersionData(Models.VersionModel newVersionModel)
	{
		if(newVersionModel.IsValid())
		{
			GameConfig.SetConfig(newVersionModel);
			IsVersionChecked = true;
			IsInMaintenance = newVersionModel.maintenance;
		}
	}

	protected override void OnSuccess(Hashtable data)
	{
		base.OnSuccess(data);
		if(data != null)
		{
			Models.VersionModel newVersionModel = new Models.VersionModel();
			foreach(string modelHashKey in data.Keys)
			{
				string regexString = modelHashKey.Replace("X", "([0-9]+)");
				regexString  = regexString.Replace("x", "([0-9]+)");


				// Anchored, so a key matches the whole version and not a part of it ("0.X" is not 1.0.6).
				bool validKey = System.Text.RegularExpressions.Regex.IsMatch("1.0.6", "^" + regexString + "$");
				if(validKey)
				{
					Hashtable versionHashData = (Hashtable)data[modelHashKey];
					newVersionModel.LoadData(versionHashData);
					break;
				}
			}

			if(newVersionModel.IsValid())
			{
				SetVersionData(newVersionModel);
			}
			else
			{
				Debug.LogError("Version model is NOT valid for version : 1.0.6");
				OnVersionInvalid();
			}
		}
		else
		{
			OnVersionCheckFailed();
		}
	}

	protected override void OnError(string requestError)
	{
		DialogManager.OpenDialog_OK(requestError, ResetSceneController.ResetGame);
	}
	
	private void OnVersionCheckFailed()
	{
		Debug.LogError("Error setting game config");
		string dialogMessage = Localization.Get("ERROR_MSG_INIT_FAILED");
		DialogManager.OpenDialog_OK(dialogMessage, ResetSceneController.ResetGame);
	}
	
	private void OnVersionInvalid()
	{
		Debug.LogError("No version matching in the JSON file : 1.0.6");
		string dialogMessage = string.Empty;
		#if UNITY_ANDROID
		dialogMessage = "ERROR_MSG_VERSION_CHECK_FAILED_ANDROID";
		#elif UNITY_IOS
		dialogMessage = "ERROR_MSG_VERSION_CHECK_FAILED_IOS";
		#endif
		DialogManager.OpenDialog_OK(Localization.Get(dialogMessage), onConfirm_VersionInvalid);
	}

	private void onConfirm_VersionInvalid()
	{
		Application.OpenURL(GameConfig.AppMarketURL);
		ResetSceneController.ResetGame();
	}
}
