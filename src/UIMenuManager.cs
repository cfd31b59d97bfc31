/*
 * Loads menu scenes on demand and keeps a stack of open menus, driving their depth, focus and
 * animations through coroutines. Loading looks up the menu's scene in UIMenuDefinitions, adds it
 * through SceneHelper, finds the UIScene on a root object, and registers and initializes its menus
 * in loadedMenus. Opening pushes a new history list onto openMenus, replacing appends to the top
 * list, and Back either pops within that list or closes the whole list. A counter marks running
 * transitions so the back button is ignored while busy. A single-mode scene load prunes references
 * to destroyed objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIMenuManager : MonoSingleton<UIMenuManager>
{
	/// <summary>
	/// UIScenes set up so far; an entry reads as null once its scene is destroyed and is dropped on
	/// the next single-mode load.
	/// </summary>
	private List<UIScene> loadedUIScenes = new List<UIScene>();

	/// <summary>
	/// Presence here is what IsUIMenuLoaded tests, so removing an entry makes the next open run the
	/// scene load and registration again.
	/// </summary>
	private Dictionary<UIMenuDefinitions.Menu, UIMenu> loadedMenus = new Dictionary<UIMenuDefinitions.Menu, UIMenu>();

	/// <summary>
	/// Menus whose scene load is in progress; LoadUIMenu_IE waits on this so two requests for one
	/// menu do not both start a load.
	/// </summary>
	private List<UIMenuDefinitions.Menu> loadingMenus = new List<UIMenuDefinitions.Menu>();

	/// <summary>
	/// Each inner list is the history of one opened level, oldest first, and its last item is the
	/// visible menu. Example: OpenMenu(A), ReplaceMenu(B), OpenMenu(C) gives [[A,B],[C]]; Back then
	/// closes C and B regains focus.
	/// </summary>
	private List<List<UIMenu>> openMenus = new List<List<UIMenu>>();

	private static readonly List<UIMenuDefinitions.Menu> ConfirmationNeededMenus = new List<UIMenuDefinitions.Menu>
	{
		UIMenuDefinitions.Menu.Matchmaking
	};

	/// <summary>
	/// Raised at the start and lowered at the end of each open, close, replace, pop and close-all
	/// transition, so overlapping transitions nest.
	/// </summary>
	private int _busyLockCount;

	public bool IsBusy
	{
		get
		{
			return _busyLockCount > 0;
		}
	}

	public List<UIMenu> CurrentMenuHistory
	{
		get
		{
			if (openMenus.Count > 0)
			{
				return openMenus[openMenus.Count - 1];
			}
			return null;
		}
	}

	public UIMenu CurrentMenu
	{
		get
		{
			if (CurrentMenuHistory != null && CurrentMenuHistory.Count > 0)
			{
				return CurrentMenuHistory[CurrentMenuHistory.Count - 1];
			}
			return null;
		}
	}

	/// <summary>
	/// Raised in executeBack before the pop or close, and only once any needed confirmation was
	/// answered YES.
	/// </summary>
	public event Action OnBack;

	private void OnEnable()
	{
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	/// <summary>
	/// Only a Single-mode load unloads the other scenes, leaving destroyed objects that compare
	/// equal to null. Clearing loadingMenus also releases any LoadUIMenu_IE still waiting on it.
	/// </summary>
	private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (mode != LoadSceneMode.Single)
		{
			return;
		}
		loadedUIScenes.RemoveAll((UIScene x) => x == null);
		loadingMenus.Clear();
		// Keys are gathered first because removing from a Dictionary while enumerating it throws.
		List<UIMenuDefinitions.Menu> destroyedMenus = new List<UIMenuDefinitions.Menu>();
		foreach (KeyValuePair<UIMenuDefinitions.Menu, UIMenu> loadedMenu in loadedMenus)
		{
			if (loadedMenu.Value == null)
			{
				destroyedMenus.Add(loadedMenu.Key);
			}
		}
		for (int i = 0; i < destroyedMenus.Count; i++)
		{
			loadedMenus.Remove(destroyedMenus[i]);
		}
		for (int j = 0; j < openMenus.Count; j++)
		{
			openMenus[j].RemoveAll((UIMenu x) => x == null);
		}
		// Lists emptied by pruning are dropped so an empty list does not remain as the top
		// history.
		openMenus.RemoveAll((List<UIMenu> x) => x.Count == 0);
	}

	/// <summary>
	/// Registers each non-null menu with a defined type and runs Initialize on the menus one after
	/// another, waiting on each returned coroutine. A later scene holding the same type overwrites
	/// the earlier registration.
	/// </summary>
	private IEnumerator InitLoadedMenus(UIScene scene)
	{
		for (int i = 0; i < scene.MenuList.Count; i++)
		{
			if (scene.MenuList[i] != null)
			{
				UIMenuDefinitions.Menu menuType = scene.MenuList[i].MenuType;
				if (menuType != UIMenuDefinitions.Menu.Undefined)
				{
					if (loadedMenus.ContainsKey(menuType))
					{
						loadedMenus[menuType] = scene.MenuList[i];
					}
					else
					{
						loadedMenus.Add(menuType, scene.MenuList[i]);
					}
					Coroutine menuInitCoroutine = scene.MenuList[i].Initialize();
					if (menuInitCoroutine != null)
					{
						yield return menuInitCoroutine;
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls each frame until the scene reports root objects, then uses the first root that carries
	/// a UIScene. Without one, only an error is logged and none of the scene's menus are
	/// registered.
	/// </summary>
	private IEnumerator InitLoadedScene(Scene loadedScene)
	{
		UIScene scene = null;
		GameObject[] objs = loadedScene.GetRootGameObjects();
		while (objs == null || objs.Length == 0)
		{
			yield return null;
			objs = loadedScene.GetRootGameObjects();
		}
		for (int j = 0; j < objs.Length; j++)
		{
			scene = objs[j].GetComponent<UIScene>();
			if (scene != null)
			{
				break;
			}
		}
		if (scene == null)
		{
			Debug.LogError("No UIScene script on root gameobject of scene " + loadedScene.name);
		}
		else
		{
			scene.Init(loadedScene);
			loadedUIScenes.Add(scene);
			yield return StartCoroutine(InitLoadedMenus(scene));
		}
	}

	/// <summary>
	/// The loading icon and the WorldManager loading lock are held for the whole load and released
	/// even when the scene is not loaded in the end.
	/// </summary>
	private IEnumerator LoadUIScene_IE(string sceneName)
	{
		DialogManager.OpenDialog_LoadingIcon();
		MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
		yield return SceneHelper.AddSceneAsyncIfNotLoaded(sceneName);
		while (!SceneHelper.IsSceneLoaded(sceneName))
		{
			yield return null;
		}
		yield return null;
		yield return null;
		Scene loadedScene = SceneManager.GetSceneByName(sceneName);
		if (loadedScene.isLoaded)
		{
			yield return StartCoroutine(InitLoadedScene(loadedScene));
		}
		MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
		DialogManager.CloseDialog_LoadingIcon();
	}

	/// <summary>
	/// First waits out any load already running for this menu, then loads only if that load did not
	/// register it. If the scene holds no menu of this type, nothing is registered and the next
	/// request loads again.
	/// </summary>
	private IEnumerator LoadUIMenu_IE(UIMenuDefinitions.Menu menu)
	{
		while (IsUIMenuLoading(menu))
		{
			yield return null;
		}
		if (!IsUIMenuLoaded(menu) && !IsUIMenuLoading(menu))
		{
			loadingMenus.Add(menu);
			string sceneName = GetSceneNameFromMenu(menu);
			if (!string.IsNullOrEmpty(sceneName))
			{
				yield return StartCoroutine(LoadUIScene_IE(sceneName));
			}
			loadingMenus.Remove(menu);
		}
	}

	private bool IsUIMenuLoading(UIMenuDefinitions.Menu menu)
	{
		return loadingMenus.Contains(menu);
	}

	private bool IsUIMenuLoaded(UIMenuDefinitions.Menu menu)
	{
		return loadedMenus.ContainsKey(menu);
	}

	public UIMenu GetLoadedUIMenu(UIMenuDefinitions.Menu menu)
	{
		UIMenu value = null;
		return (!loadedMenus.TryGetValue(menu, out value)) ? null : value;
	}

	public Coroutine LoadUIMenu(UIMenuDefinitions.Menu menu)
	{
		return StartCoroutine(LoadUIMenu_IE(menu));
	}

	private string GetSceneNameFromMenu(UIMenuDefinitions.Menu menu)
	{
		string value = string.Empty;
		if (UIMenuDefinitions.SceneForMenus.TryGetValue(menu, out value))
		{
			return value;
		}
		return string.Empty;
	}

	/// <summary>
	/// CheckNowEventScene runs at the end even when no menu was registered and nothing opened.
	/// </summary>
	private IEnumerator LoadAndOpenMenu_IE(UIMenuDefinitions.Menu menu, bool skipAnimation)
	{
		if (!IsUIMenuLoaded(menu))
		{
			yield return StartCoroutine(LoadUIMenu_IE(menu));
		}
		UIMenu loadedUIMenu = GetLoadedUIMenu(menu);
		if (loadedUIMenu != null)
		{
			yield return OpenMenu(loadedUIMenu, skipAnimation);
		}
		MonoSingleton<EventManager>.GetInstance.CheckNowEventScene();
	}

	/// <summary>
	/// With event data, the BGM is switched when an id is set, then every menu is closed and
	/// EventTopScene is opened. When fade is true, this happens inside a screen transition, and
	/// SettingEventQuest runs between the close and the open; the no-fade path skips
	/// SettingEventQuest. Both paths clear FadeLock. Without data, only the event-close dialog
	/// opens.
	/// </summary>
	private IEnumerator LoadEventMenu(bool fade = true)
	{
		Models.MasterData_Event masterEventData = MonoSingleton<EventManager>.GetInstance.GetNowSelectEventData();
		if (masterEventData != null)
		{
			string bgmId = masterEventData.bgm_id;
			if (bgmId != string.Empty)
			{
				SoundManager.FadeOutFadeInBGM(bgmId, SoundManager.DefaultFadeDuration);
			}
			if (fade)
			{
				yield return MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(true);
				yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
				MonoSingleton<EventManager>.GetInstance.SettingEventQuest();
				yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.EventTopScene);
				yield return MonoSingleton<ScreenManager>.GetInstance.LaunchTransition(false);
				MonoSingleton<EventManager>.GetInstance.FadeLock = false;
			}
			else
			{
				yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
				yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.EventTopScene);
				MonoSingleton<EventManager>.GetInstance.FadeLock = false;
			}
		}
		else
		{
			MonoSingleton<EventManager>.GetInstance.OpenEventCloseDialog();
		}
	}

	/// <summary>
	/// A menu already in any history list is left alone. The depth is taken before the new list is
	/// pushed: from [[A,B]], the new menu gets 1*10+2=12. Focus is given after the animation only
	/// if the menu is still active and not deactivating.
	/// </summary>
	private IEnumerator OpenMenu_IE(UIMenu menu, bool skipAnimation)
	{
		if (IsMenuOpen(menu))
		{
			yield break;
		}
		MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName(menu.MenuType.ToString());
		_busyLockCount++;
		if (CurrentMenu != null)
		{
			CurrentMenu.OnLoseFocus();
		}
		menu.SetDepth(NextDepth);
		menu.OnActivate();
		menu.DoAnimation(UIMenu.AnimationTypes.Open, skipAnimation);
		List<UIMenu> newHistoryList = new List<UIMenu>();
		newHistoryList.Add(menu);
		openMenus.Add(newHistoryList);
		while (menu.IsInAnimation)
		{
			yield return null;
		}
		if (menu.IsMenuActive && !menu.IsDeactivating)
		{
			menu.OnGainFocus();
		}
		_busyLockCount--;
	}

	/// <summary>
	/// Closes the whole history list containing the menu, not just the menu itself. The list leaves
	/// openMenus at once; after the menu's close animation, every entry is removed from history and
	/// deactivated. The new top menu then regains focus.
	/// </summary>
	private IEnumerator CloseMenu_IE(UIMenu menu)
	{
		if (!IsMenuOpen(menu))
		{
			yield break;
		}
		_busyLockCount++;
		menu.OnLoseFocus();
		menu.OnPrepareDeactivate();
		menu.DoAnimation(UIMenu.AnimationTypes.Close);
		List<UIMenu> historyList = openMenus.Find((List<UIMenu> x) => x.Contains(menu));
		openMenus.Remove(historyList);
		while (menu.IsInAnimation)
		{
			yield return null;
		}
		for (int i = 0; i < historyList.Count; i++)
		{
			historyList[i].OnRemoveFromHistory();
			historyList[i].OnDeactivate();
		}
		if (CurrentMenu != null)
		{
			CurrentMenu.OnGainFocus();
		}
		_busyLockCount--;
	}

	private IEnumerator LoadAndReplaceMenu_IE(UIMenuDefinitions.Menu menu)
	{
		if (!IsUIMenuLoaded(menu))
		{
			yield return StartCoroutine(LoadUIMenu_IE(menu));
		}
		UIMenu loadedUIMenu = GetLoadedUIMenu(menu);
		if (loadedUIMenu != null)
		{
			yield return ReplaceMenu(loadedUIMenu);
		}
		MonoSingleton<EventManager>.GetInstance.CheckNowEventScene();
	}

	/// <summary>
	/// Works only when fromMenu is open, and keeps toMenu in the same level. From [[A,B]],
	/// replacing with C gives [[A,B,C]] at depth 12 when history is saved, or [[A,C]] at depth 11
	/// when it is not. The public ReplaceMenu always saves.
	/// </summary>
	private IEnumerator ReplaceMenu_IE(UIMenu fromMenu, UIMenu toMenu, bool saveHistory)
	{
		if (IsMenuOpen(fromMenu))
		{
			_busyLockCount++;
			fromMenu.OnLoseFocus();
			fromMenu.OnPrepareDeactivate();
			fromMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceFromSelf);
			if (!saveHistory)
			{
				RemoveMenuFromHistory(fromMenu);
			}
			toMenu.SetDepth(NextDepth);
			toMenu.OnActivate();
			toMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceToSelf);
			CurrentMenuHistory.Add(toMenu);
			// The loop stops as soon as either animation finishes.
			while (fromMenu.IsInAnimation && toMenu.IsInAnimation)
			{
				yield return null;
			}
			fromMenu.OnDeactivate();
			toMenu.OnGainFocus();
			MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName(toMenu.MenuType.ToString());
			_busyLockCount--;
		}
	}

	/// <summary>
	/// Needs at least two entries in the top list. The returning menu's depth is computed after the
	/// removal, minus one: from [[A,B,C]], B gets 1*10+2-1=11, below C's 12.
	/// </summary>
	private IEnumerator PopMenuHistory_IE()
	{
		if (CurrentMenuHistory != null && CurrentMenuHistory.Count > 1)
		{
			_busyLockCount++;
			UIMenu fromMenu = CurrentMenuHistory[CurrentMenuHistory.Count - 1];
			UIMenu toMenu = CurrentMenuHistory[CurrentMenuHistory.Count - 2];
			fromMenu.OnLoseFocus();
			fromMenu.OnPrepareDeactivate();
			fromMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceToSelfInverted);
			RemoveMenuFromHistory(fromMenu);
			toMenu.SetDepth(NextDepth - 1);
			toMenu.OnActivate();
			toMenu.DoAnimation(UIMenu.AnimationTypes.ReplaceFromSelfInverted);
			MonoSingleton<SmartBeatManager>.GetInstance.SetLastSceneName(toMenu.MenuType.ToString());
			while (fromMenu.IsInAnimation && toMenu.IsInAnimation)
			{
				yield return null;
			}
			fromMenu.OnDeactivate();
			toMenu.OnGainFocus();
			_busyLockCount--;
		}
	}

	/// <summary>
	/// Counts menus hidden behind a replacement too, since every entry of every history list is
	/// searched.
	/// </summary>
	public bool IsMenuOpen(UIMenu menu)
	{
		return menu != null && openMenus.Exists((List<UIMenu> x) => x.Contains(menu));
	}

	public bool IsMenuOpen(UIMenuDefinitions.Menu menu)
	{
		UIMenu loadedUIMenu = GetLoadedUIMenu(menu);
		return IsMenuOpen(loadedUIMenu);
	}

	public void AddToMenuHistory(UIMenuDefinitions.Menu menu)
	{
		UIMenu loadedUIMenu = GetLoadedUIMenu(menu);
		if (loadedUIMenu != null)
		{
			AddToMenuHistory(loadedUIMenu);
		}
	}

	/// <summary>
	/// Inserts just below the visible menu so the next Back lands on it: [A,B] becomes [A,X,B].
	/// Does nothing when no menu is open.
	/// </summary>
	public void AddToMenuHistory(UIMenu menu)
	{
		if (CurrentMenuHistory != null)
		{
			CurrentMenuHistory.Insert(CurrentMenuHistory.Count - 1, menu);
		}
	}

	/// <summary>
	/// OnRemoveFromHistory is called even when the menu is not in the top list, which is the only
	/// list searched.
	/// </summary>
	public void RemoveMenuFromHistory(UIMenu menu)
	{
		if (menu != null)
		{
			menu.OnRemoveFromHistory();
			if (CurrentMenuHistory != null && CurrentMenuHistory.Contains(menu))
			{
				CurrentMenuHistory.Remove(menu);
			}
		}
	}

	/// <summary>
	/// Only drops the registration; the scene stays loaded and the menu is not closed.
	/// </summary>
	public void RemoveLoadedScene(UIMenuDefinitions.Menu menu)
	{
		if (loadedMenus != null && loadedMenus.ContainsKey(menu))
		{
			loadedMenus.Remove(menu);
		}
	}

	public Coroutine OpenMenu(UIMenuDefinitions.Menu menu)
	{
		return OpenMenu(menu, false);
	}

	public Coroutine OpenEventTop(bool fade = true)
	{
		return StartCoroutine(LoadEventMenu(fade));
	}

	public Coroutine OpenMenu(UIMenuDefinitions.Menu menu, bool skipAnimation)
	{
		return StartCoroutine(LoadAndOpenMenu_IE(menu, skipAnimation));
	}

	/// <summary>
	/// Ten per open level plus the length of the top list, so a new level sits above lower levels
	/// while replacements climb within their level. Example: two levels, top holding three menus,
	/// gives 2*10+3=23. Levels stay apart only while a list holds fewer than ten menus.
	/// </summary>
	public int NextDepth
	{
		get
		{
			return openMenus.Count * 10 + ((CurrentMenuHistory == null) ? 0 : CurrentMenuHistory.Count);
		}
	}

	public Coroutine OpenMenu(UIMenu menu)
	{
		return OpenMenu(menu, false);
	}

	public Coroutine OpenMenu(UIMenu menu, bool skipAnimation)
	{
		return StartCoroutine(OpenMenu_IE(menu, skipAnimation));
	}

	public Coroutine CloseMenu(UIMenuDefinitions.Menu menu)
	{
		UIMenu loadedUIMenu = GetLoadedUIMenu(menu);
		return CloseMenu(loadedUIMenu);
	}

	public Coroutine CloseMenu(UIMenu menu)
	{
		return StartCoroutine(CloseMenu_IE(menu));
	}

	public Coroutine ReplaceMenu(UIMenuDefinitions.Menu menu)
	{
		return StartCoroutine(LoadAndReplaceMenu_IE(menu));
	}

	public Coroutine ReplaceMenu(UIMenu menu)
	{
		return StartCoroutine(ReplaceMenu_IE(CurrentMenu, menu, true));
	}

	public bool CanGoBack()
	{
		return CurrentMenuHistory != null && CurrentMenuHistory.Count > 1;
	}

	public Coroutine Back()
	{
		return Back(false);
	}

	/// <summary>
	/// Returns null while busy, and callers may yield on that null.
	/// </summary>
	public Coroutine BackFromTap()
	{
		if (!IsBusy)
		{
			return Back();
		}
		return null;
	}

	public Coroutine Back(bool ignoreConfirmation)
	{
		return StartCoroutine(Back_IE(ignoreConfirmation));
	}

	/// <summary>
	/// Goes on if the top list can pop or more than one level is open, so a lone single-entry menu
	/// is never closed here. Any answer other than YES leaves the menu open, but CheckNowEventScene
	/// still runs.
	/// </summary>
	private IEnumerator Back_IE(bool ignoreConfirmation)
	{
		if (!CanGoBack() && openMenus.Count < 2)
		{
			yield break;
		}
		if (!ignoreConfirmation && ConfirmationNeededMenus.Contains(MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu.MenuType))
		{
			DialogManager.OpenDialog_YESNO(Localization.Get("Dialog_ExitMenu_Confirmation"));
			while (MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen)
			{
				yield return null;
			}
			if (MonoSingleton<DialogManager>.GetInstance.YESNOController.LastResult == DialogYESNOController.Results.YES)
			{
				yield return executeBack();
			}
		}
		else
		{
			yield return executeBack();
		}
		MonoSingleton<EventManager>.GetInstance.CheckNowEventScene();
	}

	/// <summary>
	/// Pops within the top list when possible; otherwise the whole top level is closed.
	/// </summary>
	private Coroutine executeBack()
	{
		if (this.OnBack != null)
		{
			this.OnBack();
		}
		if (CurrentMenuHistory != null && CurrentMenuHistory.Count > 1)
		{
			return StartCoroutine(PopMenuHistory_IE());
		}
		return CloseCurrentMenu();
	}

	public Coroutine CloseCurrentMenu()
	{
		if (CurrentMenu != null)
		{
			return CloseMenu(CurrentMenu);
		}
		return null;
	}

	/// <summary>
	/// Takes the visible menu of each level, top first, and starts all the closes in the same
	/// frame. It waits only while any of those menus is still animating. With nothing open, it
	/// finishes at once.
	/// </summary>
	private IEnumerator CloseAllMenus_IE()
	{
		_busyLockCount++;
		List<UIMenu> menuToClose = new List<UIMenu>();
		for (int i = openMenus.Count - 1; i >= 0; i--)
		{
			menuToClose.Add(openMenus[i][openMenus[i].Count - 1]);
		}
		for (int j = 0; j < menuToClose.Count; j++)
		{
			StartCoroutine(CloseMenu_IE(menuToClose[j]));
		}
		while (menuToClose.Exists((UIMenu x) => x.IsInAnimation))
		{
			yield return null;
		}
		_busyLockCount--;
	}

	public Coroutine CloseAllMenus()
	{
		return StartCoroutine(CloseAllMenus_IE());
	}

	/// <summary>
	/// Acts only when idle and no dialog is open, and eats the event whenever it acts. A menu that
	/// is open but unfocused ignores the press. Outside MainScene, a lone single-entry menu reaches
	/// BackFromTap, which does nothing for it.
	/// </summary>
	private void Update()
	{
		if (InputManager.PressedBackButton() && !IsBusy && !DialogManager.HasAnyDialogOpen())
		{
			if (CurrentMenu != null && CurrentMenu.HasFocus)
			{
				if (CanGoBack() || openMenus.Count > 1)
				{
					BackFromTap();
					InputManager.EatBackButtonEvent();
				}
				else if (openMenus.Count == 1)
				{
					if (SceneHelper.IsCurrentSceneName("MainScene"))
					{
						if (CurrentMenu.MenuType != UIMenuDefinitions.Menu.Home)
						{
							StartCoroutine(BackToHome_IE());
							InputManager.EatBackButtonEvent();
						}
						else
						{
							OpenExitDialog();
							InputManager.EatBackButtonEvent();
						}
					}
					else
					{
						BackFromTap();
						InputManager.EatBackButtonEvent();
					}
				}
			}
			else if (CurrentMenu == null)
			{
				OpenExitDialog();
				InputManager.EatBackButtonEvent();
			}
		}
	}

	/// <summary>
	/// In TopScene or MainScene, asks before Application.Quit; in BattleScene, hands the press to
	/// PauseController. Any other scene, or a WorldManager that is not ready, does nothing.
	/// </summary>
	private void OpenExitDialog()
	{
		if (MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			if (SceneHelper.IsCurrentSceneName("TopScene") || SceneHelper.IsCurrentSceneName("MainScene"))
			{
				DialogManager.OpenDialog_YESNO(Localization.Get("Dialog_Game_Exit"), Application.Quit);
			}
			if (SceneHelper.IsCurrentSceneName("BattleScene"))
			{
				PauseController.OnPressed_BackButton();
			}
		}
	}

	/// <summary>
	/// Home opens as a fresh level only after every close has finished, and its own opening is not
	/// awaited.
	/// </summary>
	private IEnumerator BackToHome_IE()
	{
		yield return MonoSingleton<UIMenuManager>.GetInstance.CloseAllMenus();
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
	}
}
