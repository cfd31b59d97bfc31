/*
 * Starts the main scene: Awake turns off multi-touch and runs three coroutines side by side,
 * namely the startup sequence, a BGM switch once the world is ready, and a tips dialog that stays
 * open until the world is ready. When EventManager reports an event quest, the tips coroutine also
 * sets up that quest and opens the event top. The startup sequence shows the login bonus, stops if
 * the tutorial is unfinished, and otherwise waits for menus to settle, checks inventory space, and
 * then opens a forced news notification or offers to load a save.
 */
using System.Collections;
using UnityEngine;

public class MainSceneController : ASceneController {
	public MainSceneSaveCheckController SaveUIController;

	protected override void Awake() {
		base.Awake();

		//イベント導線経由で遷移するとき
		//SBGMが使用されるシーンからTOP画面に戻る際に再生するBGMが乱れる(「14」BGMが再生される)ので
		//イベント導線経由で遷移するときはフェードをすぐにかけてしない
		//理由: この段階でフェードをかけるとTOPの「14」BGMが再生されてしまう
		//対策:
		//フェードのロックをかける
		//フェードロック解除はMainUI_EventButtonController.OnColorFade()で実施する
		if (MonoSingleton<EventManager>.GetInstance.CheckQuest()) {
			MonoSingleton<EventManager>.GetInstance.FadeLock = true;
		}

		InputManager.AllowMultiTouch(false);
		StartCoroutine(this.DoProcess_IE());
		StartCoroutine(this.StartBGM_IE());

		StartCoroutine(this.Tips_IE());
	}

	private IEnumerator Tips_IE() {
		// The tips dialog is opened before the wait and closed after the optional event top opens,
		// so it covers the whole loading period.
		DialogManager.OpenDialog_Tips();
		while (!MonoSingleton<WorldManager>.GetInstance.IsReady) {
			yield return null;
		}

		if (MonoSingleton<EventManager>.GetInstance.CheckQuest())
		{
			MonoSingleton<EventManager>.GetInstance.SettingEventQuest();
			//Eventトップを開く
			MonoSingleton<UIMenuManager>.GetInstance.OpenEventTop(false);
		}

		DialogManager.CloseDialog_Tips();
	}

	private IEnumerator StartBGM_IE()
	{
		while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			yield return null;
		}

		//TOP画面表示時はBGMを変更する
		SoundManager.FadeOutFadeInBGM("2", SoundManager.DefaultFadeDuration);
	}

	private IEnumerator LoginBonus_IE() {
		// The bonus flow runs only when the login data says the window must be viewed, and it is
		// marked received only after its dialog closes.
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.HaveToViewLoginBonusWindow) {
			while (!MonoSingleton<WorldManager>.GetInstance.IsReady) {
				yield return null;
			}
			DialogManager.OpenDialog_LoginBonus();
			while (MonoSingleton<DialogManager>.GetInstance.LoginBonusDialog.IsOpen) {
				yield return null;
			}

			MonoSingleton<WebModelData>.GetInstance.UserInfos.login.SetReceivedLoginBonus(true);
		}
		yield break;
	}

	public Coroutine DoLoginBonusCheck() {
		// Returning the Coroutine lets DoProcess_IE yield on it and resume only once the bonus
		// flow has ended.
		return StartCoroutine(this.LoginBonus_IE());
	}

	/// <summary>
	/// Order matters: login bonus first, then wait for the present menu to close or for the world
	/// to be ready, then the full box warning, then news or the save prompt.
	/// </summary>
	private IEnumerator DoProcess_IE() {
		yield return this.DoLoginBonusCheck();
		
		// While the tutorial is unfinished, the inventory, news and save steps are all skipped.
		if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished) {
			yield break;
		}
		
		// The present menu the bonus opens is still loading when the bonus closes.
		while (MonoSingleton<WorldManager>.GetInstance.HasLoadingLock(MonoSingleton<UIMenuManager>.GetInstance)) {
			yield return null;
		}
		// When a menu is open, the wait lasts only while that menu is the present menu; when no
		// menu is open, it waits for the world to be ready.
		if (MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu != null) {
			while (MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu != null && MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu.MenuType == UIMenuDefinitions.Menu.Present) {
				yield return null;
			}
		} else {
			while (!MonoSingleton<WorldManager>.GetInstance.IsReady) {
				yield return null;
			}
		}

		MonoSingleton<WebModelData>.GetInstance.UserInfos.CheckInventorySpace();

		// Forced news is checked only when there is no valid save; a checkID above 0 opens that
		// notification if a home controller exists in the scene.
		if (!SimpleSingleton<SaveManager>.GetInstance.HasValidSave()) {
			int checkID = PlayerPrefsHelper.CheckForceNews();
			if (checkID > 0) {
				MainUI_HomeController mainUi = Object.FindObjectOfType<MainUI_HomeController>();
				if (mainUi != null) {
					mainUi.OpenNotification(checkID);
				}
			}
		} else {
			// Yields on the save prompt, so this sequence ends only after the yes/no dialog
			// closes.
			yield return this.SaveUIController.DoSaveLoadingProcess();
		}
		yield break;
	}
}
