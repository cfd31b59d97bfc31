using System;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Asks to follow or unfollow another player; YES sends the request, and the friend list and challenge
/// list the server answers replace the player's.
/// </summary>
public class DialogFriendController : ADialog
{
	public enum RequestType
	{
		Follow,
		Unfollow
	}

	public Text Content;

	private Models.UserFriendModel friend;
	private RequestType requestType;
	private Action onSuccess, onCancel, onFailed;

	public void OpenDialog(Models.UserFriendModel friend, string content, Action onSuccess, Action onCancel, RequestType type, Action onFailed)
	{
		this.friend = friend;
		this.onSuccess = onSuccess;
		this.onCancel = onCancel;
		this.onFailed = onFailed;
		requestType = type;
		Content.text = content;
		Open();
	}

	/// <summary>
	/// The loading icon opened here is closed in OnResult.
	/// </summary>
	public void OnTap_YES()
	{
		Hashtable data = new Hashtable();
		// The server identifies the other player by view_id.
		data.Add("view_id", friend.user.view_id);
		DialogManager.OpenDialog_LoadingIcon();
		ApiManager.SendAPI(requestType == RequestType.Follow ? "friend/follow" : "friend/unfollow", data, OnResult);
	}

	public void OnTap_NO()
	{
		Close();
		if (onCancel != null)
		{
			onCancel();
		}
	}

	private void OnResult(ApiConstants.RequestErrors error, Hashtable data)
	{
		DialogManager.CloseDialog_LoadingIcon();
		// The dialog closes on every outcome before any callback runs.
		Close();
		if (error != ApiConstants.RequestErrors.NO_ERROR)
		{
			if (onFailed != null)
			{
				onFailed();
			}
			return;
		}
		// The local follow state changes only on success. After it, the server's friend and
		// challenge lists replace the local ones.
		if (requestType == RequestType.Follow)
		{
			friend.Follow();
		}
		else
		{
			friend.UnFollow();
		}
		MonoSingleton<WebModelData>.GetInstance.UserInfos.ReplaceFriendsFromHashtable(data);
		MonoSingleton<WebModelData>.GetInstance.UserInfos.ReplaceChallengesFromHashtable(data);
		if (onSuccess != null)
		{
			onSuccess();
		}
	}
}
