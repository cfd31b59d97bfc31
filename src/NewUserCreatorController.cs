using UnityEngine;
using System.Collections;
using BestHTTP;

public class NewUserCreatorController : APIMonoBehaviour
{
	public NewUserCreatorUIController newUserCreatorUIController;

	public bool IsCreatingUser
	{
		get;
		private set;
	}

	public bool Cancelled
	{
		get;
		private set;
	}

	/// <summary>
	/// Returns null while a creation is in progress, so a caller yielding on it does not wait and
	/// reads Cancelled as it stands.
	/// </summary>
	public Coroutine DoNewUserCreate()
	{
		if(!IsCreatingUser)
		{
			return StartCoroutine(DoNewUserCreate_IE());
		}
		Debug.LogError("Already in creating user process.");
		return null;
	}

	private IEnumerator DoNewUserCreate_IE()
	{
		IsCreatingUser = true;
		Cancelled = false;

		DialogManager.OpenDialog_Agreement();
	
		while(MonoSingleton<DialogManager>.GetInstance.AgreementController.IsOpen)
		{
			yield return null;
		}

		// Any answer other than YES, including closing the dialog, resets the game and marks the
		// creation as cancelled.
		if(MonoSingleton<DialogManager>.GetInstance.AgreementController.LastResult != DialogYESNOController.Results.YES)
		{ 
			ResetSceneController.ResetGame();
			Cancelled = true;
			yield break;
		}
		
		// Waits for the ad ID because the create request sends AdIDManager.AdID.
		yield return StartCoroutine(AdIDManager.WaitForAdID_IE());

		string userName = Localization.Get("DEFAULT_ACCOUNT_NAME");

		// Cleared before sending so that only this request's result can end the wait below.
		isUserCreated = false;
		doNewUserRequest(userName);

		// If the request fails, the UUID check returns early or the answer leaves the account
		// uncreated, this flag never turns true, and the loop keeps waiting while the error dialog
		// resets the game.
		while(!isUserCreated)
		{
			yield return null;
		}
	
		IsCreatingUser = false;
	}

	private bool isUserCreated;

	private void doNewUserRequest(string userName)
	{
		var uuid = DeviceIDManager.GetDeviceID();
		if(string.IsNullOrEmpty(uuid))
		{
			Debug.LogError("Invalid UUID : " + uuid);
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_INVALID_UUID"), ResetSceneController.ResetGame);
			return;
		}

		Hashtable post = new Hashtable();
		post.Add("name", userName);
		post.Add("uuid", uuid);
		post.Add("ad_id", AdIDManager.AdID);
		DoAPI("user/create", post);
	}

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
		base.OnApiResult(requestError, data);
		if(requestError == ApiConstants.RequestErrors.NO_ERROR)
		{
			MonoSingleton<WebModelData>.GetInstance.UserAccount.SetNewUserInfo(data);

			// A response with no error can still leave the account uncreated. Its dialog then resets
			// the game, as a failed request's does.
			isUserCreated = MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated;
			if(!isUserCreated)
			{
				Debug.LogError("Error creating user");
				DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_INIT_FAILED"), ResetSceneController.ResetGame);
			}
		}
	}
}
