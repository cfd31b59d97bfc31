/*
 * Each button gets a user list, loads the FriendList menu, sets its list type and users, then
 * replaces the current menu with it. Follow lists come from UserInfos, and a search comes from the
 * friend/search response.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using ListType = MainUI_FriendListController.ListType;

/// <summary>
/// The friend menu: opens the friend list on the follows, the followers, the mutual follows or a
/// player searched by id.
/// </summary>
public class MainUI_FriendController : AUIMenuEventListener
{
	public void OnTap_FollowList()
	{
		StartCoroutine(OpenList_IE(ListType.FollowList, UserFriendModel.UserState.Follow));
	}

	public void OnTap_FollowerList()
	{
		StartCoroutine(OpenList_IE(ListType.FollowerList, UserFriendModel.UserState.Follower));
	}

	public void OnTap_FollowEachOtherList()
	{
		StartCoroutine(OpenList_IE(ListType.FollowEachOtherList, UserFriendModel.UserState.FollowEachOther));
	}

	public void OnTap_Search(string viewID)
	{
		Hashtable data = new Hashtable();
		data.Add("view_id", viewID);
		DialogManager.OpenDialog_LoadingIcon();
		// The loading dialog closes on any result; on an error no list opens.
		ApiManager.SendAPI("friend/search", data, (error, result) =>
		{
			DialogManager.CloseDialog_LoadingIcon();
			if (error == ApiConstants.RequestErrors.NO_ERROR)
			{
				// The response's friend entry is converted to a list of UserFriendModel and shown
				// as the SearchUser list.
				List<UserFriendModel> users = (List<UserFriendModel>)Models.WebModelBase.ConvertValue(result["friend"], typeof(List<UserFriendModel>));
				StartCoroutine(OpenList_IE(ListType.SearchUser, users));
			}
		});
	}

	private IEnumerator OpenList_IE(ListType type, UserFriendModel.UserState state)
	{
		// Not an iterator itself; it returns the other overload's iterator for StartCoroutine to
		// run.
		return OpenList_IE(type, MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFriendUserList(state));
	}

	private IEnumerator OpenList_IE(ListType type, List<UserFriendModel> users)
	{
		UIMenuManager menus = MonoSingleton<UIMenuManager>.GetInstance;
		// Loaded first, so GetLoadedUIMenu finds the menu and the list can be set before
		// ReplaceMenu shows it.
		yield return menus.LoadUIMenu(UIMenuDefinitions.Menu.FriendList);
		MainUI_FriendListController list = menus.GetLoadedUIMenu(UIMenuDefinitions.Menu.FriendList).MenuEventListener as MainUI_FriendListController;
		list.SetListType(type);
		list.SetUserList(users);
		// In the friend menu's history, so Back returns to it.
		yield return menus.ReplaceMenu(UIMenuDefinitions.Menu.FriendList);
	}
}
