/*
 * Asks the player whether to load a save that was found: Yes runs SaveManager's load process and
 * No clears the save. DoSaveLoadingProcess returns null when no valid save exists, and otherwise
 * returns a coroutine that ends when the yes/no dialog closes.
 */
using UnityEngine;
using System.Collections;

public class MainSceneSaveCheckController : MonoBehaviour {
	public Coroutine DoSaveLoadingProcess() {
		if (SimpleSingleton<SaveManager>.GetInstance.HasValidSave()) {
			return StartCoroutine(DoSaveLoadingProcess_IE());
		}
		return null;
	}

	private IEnumerator DoSaveLoadingProcess_IE() {
		DialogManager.OpenDialog_YESNO(Localization.Get("Main_SaveData_SaveDataFound"), this.Load, this.Clear);

		while (MonoSingleton<DialogManager>.GetInstance.YESNOController.IsOpen) {
			yield return null;
		}
		yield break;
	}

	private void Load() {
		SimpleSingleton<SaveManager>.GetInstance.DoLoadProcess();
	}

	private void Clear() {
		SimpleSingleton<SaveManager>.GetInstance.ClearSave();
	}
}
