/*
 * Menu listener that shows a user list in one of four modes chosen by listType: follows,
 * followers, mutual follows or search results. On activation it resets the sort state, fills the
 * title and count text, hooks the back button and builds rows through Refresh. Refresh can refetch
 * the list from user data before FilterAndSortRefresh rebuilds and orders the visible rows from a
 * pool. Tapping a row opens a follow or unfollow dialog, whose result either refreshes the list
 * or, for search, leaves the menu. The sort menu shares sortCache and calls back through its
 * confirm event.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainUI_FriendListController : AUIMenuEventListener {

	[SerializeField]
	Text titleText;

	[SerializeField]
	Text countText;

	/// <summary>
	/// Serialized default mode. SetListType overrides it, and activation, refresh and tap handling
	/// all branch on it.
	/// </summary>
	[SerializeField]
	ListType listType;

	[SerializeField]
	private UIFriendListEntry entryPrefab;

	[SerializeField]
	private RectTransform entryHolder;

	[SerializeField]
	GameObject BG;

	[SerializeField]
	Canvas BGCanvas;

	/// <summary>
	/// Visible rows in display order, rebuilt on each FilterAndSortRefresh.
	/// </summary>
	private List<UIFriendListEntry> entries = new List<UIFriendListEntry>();
	/// <summary>
	/// Rows parented to entryHolder, reused between refreshes instead of being recreated.
	/// </summary>
	private PoolSystem<UIFriendListEntry> entryPool= new PoolSystem<UIFriendListEntry>();

	/// <summary>
	/// Read from the loaded sort menu the first time the sort is opened, then reused.
	/// </summary>
	MainUI_CardSortController sortController;

	/// <summary>
	/// Users being shown, replaced wholesale by SetUserList or GetLastUserList.
	/// </summary>
	List<Models.UserFriendModel> userList = new List<Models.UserFriendModel>();

	//ソート関係
	FriendSortCache sortCache = new FriendSortCache();

	#region 初期設定 Initialize Setting

	//一覧表示にしたいタイプ
	public enum ListType
	{
		FollowList,
		FollowerList,
		FollowEachOtherList,
		/// <summary>
		/// In SearchUser mode no count is shown, and a finished dialog leaves the menu instead of
		/// refreshing.
		/// </summary>
		SearchUser
	}

	//シーン内で初めて呼ばれる
	public override Coroutine Initialize ()
	{
		// Nothing is prepared up front; rows are built on every activation.
		return null;
	}

	public override void OnMenuActivate (UIMenu menu)
	{
		// The background is shown here and hidden by BackButtonEvent or a search-mode dialog
		// result.
		BG.SetActive (true);
		base.OnMenuActivate (menu);

		//ソート条件をリセット
		sortCache.Clear ();

		//タイプによって初期設定を変更
		if (listType == ListType.FollowList) {
			OnActivate_FollowList ();
		} else if (listType == ListType.FollowerList) {
			OnActivate_FollowerList ();
		} else if (listType == ListType.FollowEachOtherList) {
			OnActivate_FollowEachOtherList ();
		} else if (listType == ListType.SearchUser) {
			OnActivate_SearchUserList ();
		}

		//キャンセルボタンの処理を追加
		MonoSingleton<UIMenuManager>.GetInstance.OnBack += BackButtonEvent;

		// The first build uses the list given to SetUserList; later refreshes triggered by dialogs
		// refetch it.
		Refresh (false);

		//他のパネルより背後にあるように
		BGCanvas.sortingOrder = menu.Canvas.sortingOrder - 1;
	}

	//ソートして、更新する
	void FilterAndSortRefresh (CardInventory_Sort sort, CardInventory_Filter filter)
	{
		var group = new List<UICardEntry> ();
		entries.Clear ();
		// Every pooled row is hidden first, so only rows that pass the filter end up active.
		entryPool.DeactivateAll ();

		//ソート
		userList.Sort ((a, b) => {
			// Most recent login first: when b logged in later, the result is positive and b sorts
			// ahead of a.
			return b.user.login_ts - a.user.login_ts;
		});

		foreach (var user in userList) {
			// Each user gets a row from the pool before the filter test, but only rows that pass
			// are activated and listed.
			var cardEntry = entryPool.Get ();
			cardEntry.Initialize (user);

			//フィルター中のユーザーは抜く
			if (filter.FilterPredicate (cardEntry.CardEntry) == false) {
				continue;
			}

			entries.Add (cardEntry);
			group.Add (cardEntry.CardEntry);
			// Removing the handler before adding it keeps exactly one tap handler on a reused row.
			cardEntry.OnTapEntry -= OnTap_Entry;
			cardEntry.OnTapEntry += OnTap_Entry;
			cardEntry.gameObject.SetActive (true);
		}

		// The Obtained sort keeps the login-time order from above; other sort types reorder rows
		// with the sort's comparer.
		if (sort.SortType != CardInventory_Sort.SortTypes.Obtained) entries.Sort ((a, b) => sort.Compare (a.CardEntry, b.CardEntry));

		//わざわざやってられないからHierarchyに追加して、詰める方法を採用
		for (int i = 0; i < entries.Count; i++) {
			var entry = entries [i];
			entry.transform.SetSiblingIndex (i);
		}

		//イベント削除
		sortCache.OnConfirmWithArgs -= FilterAndSortRefresh;
	}

	//閉じる時呼ばれる
	public override void OnMenuDeactivate ()
	{
		// Removes the back handler added in OnMenuActivate, so repeated openings do not stack
		// handlers.
		base.OnMenuDeactivate ();

		//キャンセルボタンの削除
		MonoSingleton<UIMenuManager>.GetInstance.OnBack -= BackButtonEvent;
	}
		
	//一覧のタイプを変える。この関数が計算の基準になるので先にこれを呼ぶ
	public void SetListType (ListType listType)
	{
		this.listType = listType;
	}

	//ユーザーリストを更新
	public void SetUserList (List<Models.UserFriendModel> users)
	{
		// Clears the list object held until now, then keeps users by reference without copying it.
		userList.Clear ();
		userList = users;
	}

	#endregion

	#region 初期化

	//フォロー一覧の初期化
	void OnActivate_FollowList ()
	{
		var userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		titleText.text = Localization.Get ("FriendList_Follow_Title");
		// Shows the list size against the user's own friend cap.
		countText.text = string.Format (Localization.Get ("FriendList_FriendCount"), userList.Count, userInfos.max_friend_num);
	}
		
	//フォロワー一覧の初期化
	void OnActivate_FollowerList ()
	{
		var masterData = MonoSingleton<WebModelData>.GetInstance.MasterData;
		titleText.text = Localization.Get ("FriendList_Follower_Title");
		// The follower cap comes from a master config value rather than from user data.
		countText.text = string.Format (Localization.Get ("FriendList_FriendCount"), userList.Count, masterData.Configs.GetInt (Models.MasterData_Configs.ConfigKeys.MaxFollowerNum));
	}
		
	//Follow Each Other一覧の初期化
	void OnActivate_FollowEachOtherList ()
	{
		var userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		titleText.text = Localization.Get ("FriendList_FollowEachOther_Title");
		countText.text = string.Format (Localization.Get ("FriendList_FriendCount"), userList.Count, userInfos.max_friend_num);
	}

	//ユーザー検索の初期化
	void OnActivate_SearchUserList ()
	{
		titleText.text = Localization.Get ("FriendList_SarchUser_Title");
		// Search has no cap to show, so the count is left blank.
		countText.text = string.Empty;
	}

	#endregion

	#region UI FriendListEntry

	void GenerateEntries ()
	{
		// Requests rows for the current user count, parented to entryHolder.
		entryPool.GeneratePoolFromPrefab (entryPrefab, userList.Count, entryHolder);
	}

	void Refresh (bool getLastUserList = false)
	{
		//ユーザー情報を一色リストから取る
		if (getLastUserList) {
			// In SearchUser mode GetLastUserList changes nothing, so the current list is kept.
			GetLastUserList ();
		}

		GenerateEntries ();

		//ソートを表示するほうで一緒にする
		FilterAndSortRefresh (sortCache.TempCardSort, sortCache.TempCardFilter);

		//フォロワーリストは最大数が少ないから出しとかないとびっくりされるかもしれない
		if (listType == ListType.FollowerList) {
			// The count text is rewritten because a refetch may have changed the list size.
			var masterData = MonoSingleton<WebModelData>.GetInstance.MasterData;
			countText.text = string.Format (Localization.Get ("FriendList_FriendCount"), userList.Count, masterData.Configs.GetInt (Models.MasterData_Configs.ConfigKeys.MaxFollowerNum));
		} else if (listType != ListType.SearchUser) {
			var userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
			countText.text = string.Format (Localization.Get ("FriendList_FriendCount"), userList.Count, userInfos.max_friend_num);
		}
	}

	//最新のリストを取ってくる
	void GetLastUserList ()
	{
		var userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
		if (listType == ListType.FollowList) {
			userList = userInfos.GetFriendUserList (global::Models.UserFriendModel.UserState.Follow);
		} else if (listType == ListType.FollowerList) {
			userList = userInfos.GetFriendUserList (global::Models.UserFriendModel.UserState.Follower);
		} else if (listType == ListType.FollowEachOtherList) {
			userList = userInfos.GetFriendUserList (global::Models.UserFriendModel.UserState.FollowEachOther);
		}
	}

	//ユーザーをタップした時
	public void OnTap_Entry (UIEntry<Models.UserFriendModel> entry)
	{
		//フォローリストの場合
		if (listType == ListType.FollowList) {
			
			// Follows and mutual follows offer unfollow, and followers offer follow. A completed
			// dialog refetches the list and rebuilds the rows.
			var exMessage = string.Format (Localization.Get ("Dialog_UnFollow_Description"), entry.Model.user.nickname);
			DialogManager.OpenDialog_Friend (entry.Model, exMessage, () => {
				Refresh (true);
			}, null, DialogFriendController.RequestType.Unfollow);

		} else if (listType == ListType.FollowerList) {
			var exMessage = string.Format (Localization.Get ("Dialog_Friend_Follow_Description"), entry.Model.user.nickname);
			DialogManager.OpenDialog_Friend (entry.Model, exMessage, () => {
				Refresh (true);
			}, null, DialogFriendController.RequestType.Follow);

		} else if (listType == ListType.FollowEachOtherList) {
			var exMessage = string.Format (Localization.Get ("Dialog_UnFollow_Description"), entry.Model.user.nickname);
			DialogManager.OpenDialog_Friend (entry.Model, exMessage, () => {
				Refresh (true);
			}, null, DialogFriendController.RequestType.Unfollow);

		} else if (listType == ListType.SearchUser) {
			// Search rows branch on follow state: followed users get unfollow, while followers and
			// strangers get follow. Either result hides the background and goes back a menu.
			if (entry.Model.GetUserState == Models.UserFriendModel.UserState.Follow || entry.Model.GetUserState == Models.UserFriendModel.UserState.FollowEachOther) {
				//リストから探した時はサーバーとの情報が違うことがあるので、画面を直接消す
				var exMessage = string.Format (Localization.Get ("Dialog_UnFollow_Description"), entry.Model.user.nickname);
				DialogManager.OpenDialog_Friend (entry.Model, exMessage, () => {
					BG.SetActive (false);
					MonoSingleton<UIMenuManager>.GetInstance.Back ();
				}, null, DialogFriendController.RequestType.Unfollow);
			} else if (entry.Model.GetUserState == Models.UserFriendModel.UserState.Follower || entry.Model.GetUserState == Models.UserFriendModel.UserState.None) {
				//思いっきり追加していいかわからないのでこを表示
				var exMessage = string.Format (Localization.Get ("Dialog_Friend_Follow_Description"), entry.Model.user.nickname);
				DialogManager.OpenDialog_Friend (entry.Model, exMessage, () => {
					BG.SetActive (false);
					MonoSingleton<UIMenuManager>.GetInstance.Back ();
				}, null, DialogFriendController.RequestType.Follow);
			}
		}
	}

	#endregion

	#region ソート番

	public void OnTap_Sort ()
	{
		// Started by method name, so StartCoroutine looks up OpenSort_IE on this component.
		StartCoroutine ("OpenSort_IE");
	}


	IEnumerator OpenSort_IE ()
	{
		// The sort menu must finish loading before its listener can be read.
		yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu (UIMenuDefinitions.Menu.SortCard);

		var menu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu (UIMenuDefinitions.Menu.SortCard);
		if (sortController == null) {
			sortController = menu.MenuEventListener as MainUI_CardSortController;
		}
	
		//ソートのコントローライベント登録、ソートのコントローラとTempCacheデータの共有
		sortCache.OnConfirmWithArgs += FilterAndSortRefresh;
		// FilterAndSortRefresh removes the confirm handler added just above when it runs. As a
		// result, each opening subscribes once and reacts to one confirmation.
		sortController.SetCache (sortCache);

		yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu (UIMenuDefinitions.Menu.SortCard);
	}

	#endregion

	private void BackButtonEvent ()
	{
		// Only the background is hidden here; the menu manager handles the actual back step.
		BG.SetActive (false);
    }
}
