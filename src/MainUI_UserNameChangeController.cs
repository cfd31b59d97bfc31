using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name change window: a typed name that is not empty is sent to the server (user/name) and becomes the player's
/// name.
/// </summary>
public class MainUI_UserNameChangeController : AUIMenuEventListener
{
	public Text NameText;

	public GameObject CancelButton;

	public APIGenericController APIController;

	static Action onNameChanged;

	static bool isCancelable;

	bool isChanged;

	/// <summary>
	/// Opens the window; onSuccess runs once the server took a name. A window that cannot be cancelled stays open
	/// until then.
	/// </summary>
	public static Coroutine OpenNameChangeWindow(Action onSuccess, bool cancelable)
	{
		onNameChanged = onSuccess;
		isCancelable = cancelable;
		return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.UserNameChange);
	}

	public override Coroutine Initialize()
	{
		APIController.OnReceivedApiResult += (error, data) => isChanged = error == ApiConstants.RequestErrors.NO_ERROR;
		return null;
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		NameText.text = string.Empty;
		CancelButton.SetActive(isCancelable);
	}

	public void OnTap_OK()
	{
		if (string.IsNullOrEmpty(NameText.text))
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_MSG_USERNAME_EMPTY"));
			return;
		}
		StartCoroutine(ChangeName_IE(NameText.text));
	}

	IEnumerator ChangeName_IE(string name)
	{
		isChanged = false;
		yield return APIController.LaunchRequest("user/name", new Hashtable { { "name", name } }, true);
		if (isChanged)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.nickname = name;
			if (onNameChanged != null)
			{
				onNameChanged();
			}
			MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
		}
	}

	public void OnTap_Cancel()
	{
		MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
	}
}
