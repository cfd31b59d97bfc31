/*
 * Logs in the already created account with its stored id, password and advertising ID. It then
 * waits until the shared account reports being logged in or the result marks a failure. On success
 * the reply fills user info first, then login info.
 */
using System.Collections;
using System;
using UnityEngine;


public class LoginController : APIMonoBehaviour
{
	public bool FailedToLogIn
	{
		get;
		private set;
	}

	public Coroutine DoLogin()
	{
		if(!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsCreated)
		{
			Debug.LogError("Can't login with current credidentials. Create a user before ?");
			// Nothing is started, so FailedToLogIn keeps its earlier value. A caller yielding on
			// this null resumes after one frame.
			return null;
		}
		return StartCoroutine(DoLogin_IE());
	}

	private IEnumerator DoLogin_IE()
	{
		FailedToLogIn = false;
		SendLogin();
		// Ends once the login result sets IsLoggedIn, or FailedToLogIn when the login is refused.
		while(!MonoSingleton<WebModelData>.GetInstance.UserAccount.IsLoggedIn && !FailedToLogIn)
		{
			yield return null;
		}

		yield break;
	}

	private void SendLogin()
	{
		Hashtable post = new Hashtable();
		post.Add("id", MonoSingleton<WebModelData>.GetInstance.UserAccount.auth_id);
		post.Add("pass", MonoSingleton<WebModelData>.GetInstance.UserAccount.password);
		post.Add("ad_id", AdIDManager.AdID);
		DoAPI("user/login", post);
	}

	protected override void OnApiResult(ApiConstants.RequestErrors requestError, Hashtable data)
	{
		base.OnApiResult(requestError, data);
		// Set before the loads so that any request error ends the wait loop in DoLogin_IE at once.
		FailedToLogIn = requestError != ApiConstants.RequestErrors.NO_ERROR;

		if(requestError == ApiConstants.RequestErrors.NO_ERROR)
		{
			// If either load throws, the player sees a login failure dialog that resets the game.
			try
			{
				MonoSingleton<WebModelData>.GetInstance.UserInfos.LoadData(data);
				MonoSingleton<WebModelData>.GetInstance.UserAccount.SetLoginInfo(data);
			}
			catch(Exception e)
			{
				Debug.LogError(e.StackTrace);
				FailedToLogIn = true;
				string dialogMessage = Localization.Get("ERROR_USER_LOGIN_FAILURE");
				DialogManager.OpenDialog_OK(dialogMessage, ResetSceneController.ResetGame);
			}
		}
	}
}
