/*
 * Opens the name entry menu and waits until OnTap_ValidateName accepts a non-empty name, then
 * closes the menu and leaves the name in UserName. IsProcessing keeps a second run from starting,
 * and that call returns null.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NewUserCreatorUIController : MonoBehaviour
{
	public bool IsProcessing
	{
		get;
		private set;
	}

	public UIMenu NewUserCreation;
	public Text NameText;

	public string UserName
	{
		get;
		private set;
	}

	public bool IsNameValid
	{
		get;
		private set;
	}

	public Coroutine DoNewUserCreation()
	{
		if(!IsProcessing)
		{
			return StartCoroutine(DoNewUserCreation_IE());
		}

		return null;
	}

	private IEnumerator DoNewUserCreation_IE()
	{
		IsProcessing = true;
		UserName = string.Empty;
		IsNameValid = false;


		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(NewUserCreation);

		IsNameValid = false;
		while(!IsNameValid)
		{
			yield return null;
		}

		MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();

		IsProcessing = false;
		yield break;
	}

	public void OnTap_ValidateName()
	{
		if(string.IsNullOrEmpty(NameText.text))
		{
			// An empty field only shows a dialog. IsNameValid stays false, so the coroutine keeps
			// waiting with the menu open.
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_USERNAME_EMPTY"));
			return;
		}

		UserName = NameText.text;
		IsNameValid = true;
	}
}
