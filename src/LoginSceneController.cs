using System.Collections;
using UnityEngine;

public class LoginSceneController : ASceneController
{
	public UITweener TapToStartContainer;
	public VersionCheckController versionCheckController;
	public BundleURLController bundleURLController;
	public MasterDataController masterDataController;
	public NewUserCreatorController newUserCreatorController;
	public LoginController loginController;
	public DeviceCheckAPIController deviceAPIController;
	public Migration_CardAPIController migrationCardController;
	public Migration_ChallengeAPIController migrationChallengeController;
	public Migration_ADVAPIController migrationAVController;
	public UITweener LoadingTweener;

	private void Start()
	{
		TapToStartContainer.ResetToBeginning();

		if(!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn)
		{
			StartCoroutine(DoLogin_IE());
		}
	}

	// Called on each start
	private IEnumerator DoLogin_IE()
	{
		LoadingTweener.PlayForward();

#if UNITY_IPHONE && UNITY_5
		GrowthBeatiOS.GrowthBeatShared.SetUserId(MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id);
#else
		if(MonoSingleton<WebModelData>.GetInstance.UserInfos != null)
		{
			MonoSingleton<GrowthBeatManager>.GetInstance.SetSegmentKey("role", MonoSingleton<WebModelData>.GetInstance.UserInfos.role.ToString());
		}
#endif
		yield return versionCheckController.DoVersionCheck(false);
		if(!versionCheckController.IsVersionChecked)
		{
			yield break;
		}

		if(versionCheckController.IsInMaintenance)
		{
			WorldManager.ForceLoadLevel("MaintenanceScene",true);
			yield break;
		}

		yield return bundleURLController.RefreshBundleURL();
		if(!bundleURLController.IsURLSet)
		{
			yield break;
		}

		bool hasExistingUser = checkUser();
		if(!hasExistingUser)
		{
			// First check with device API
			yield return deviceAPIController.LaunchAPI();

			if(deviceAPIController.IsExistDevice == 1)
			{
				string dialogMessage = Localization.Get("Dialog_Device_Exist_Message");
				DialogManager.OpenDialog_YESNO(dialogMessage, DialogManager.CloseDialog_YESNO, onTap_CancelButton);
				while(DialogManager.HasAnyDialogOpen())
				{
					yield return null;
				}

				if(deviceAPIController.IsCanceled)
				{
					yield break;
				}
			}

			LoadingTweener.PlayReverse();
			yield return newUserCreatorController.DoNewUserCreate();
			if(newUserCreatorController.Cancelled)
			{
				yield break;
			}
			LoadingTweener.PlayForward();
		}
		yield return loginController.DoLogin();
		if(loginController.FailedToLogIn)
		{
			yield break;
		}

		// login success
		yield return SimpleSingleton<TutorialManager>.GetInstance.SyncTutorial();

		DialogManager.OpenDialog_DownloadGauge();
		masterDataController.DoMasterDataLoad();
		while(!masterDataController.IsMasterLoaded)
		{
			MonoSingleton<DialogManager>.GetInstance.DownloadGaugeController.SetValue(masterDataController.Progress);
			yield return null;
		}
		DialogManager.CloseDialog_DownloadGauge();

		if(PlayerPrefsHelper.IsPostMigrationFlagSet())
		{
			yield return migrationCardController.LaunchAPI();
			if(!migrationCardController.IsSuccess)
			{
				yield break;
			}

			yield return migrationChallengeController.LaunchAPI();
			if(!migrationChallengeController.IsSuccess)
			{
				yield break;
			}

			yield return migrationAVController.LaunchAPI();
			if(!migrationAVController.IsSuccess)
			{
				yield break;
			}

			PlayerPrefsHelper.ClearPostMigrationFlag();
		}

		MonoSingleton<WebModelData>.GetInstance.UserInfos.GenerateDecks();

		LoadingTweener.PlayReverse();
		yield return new WaitForSeconds(LoadingTweener.duration);

		TapToStartContainer.PlayForward();

		while(!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		TapToStartContainer.PlayReverse();

		if(MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn && MonoSingleton<WebModelData>.GetInstance.MasterData.IsLoaded)
		{
			MonoSingleton<SmartBeatManager>.GetInstance.SetUserID(MonoSingleton<WebModelData>.GetInstance.UserInfos.view_id);
			WorldManager.LoadLevel("AssetBundleScene");
		}

		yield break;
	}

	private bool checkUser()
	{
		return MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated;
	}

	private void onTap_CancelButton()
	{
		ResetSceneController.ResetGame();
		deviceAPIController.IsCanceled = true;
	}
}
