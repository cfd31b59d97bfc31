/*
 * Drives the tutorial overlay. Dialogs are shown one after another, each waiting for a tap, and a
 * tap target can be exposed while a wait runs. A tap counts either from OnTap_Next or from a mouse
 * button 0 press read through Input. The answer buttons hold one callback each, and both are
 * cleared on either answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's overlay: a dialog frame, the YES/NO answer buttons and the highlight of the object to tap.
/// </summary>
public class TutorialUIController : SimpleSingleton<TutorialUIController>
{
	public Text ContentText;

	public GameObject Icon;

	public Text YESText;

	public Text NOText;

	public Transform TapTarget { get; private set; }

	bool tappedNext;

	Action onYES;

	Action onNO;

	public void Activate()
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		HideDialog();
		gameObject.SetActive(false);
	}

	public void DisplayDialog(TutorialDialog dialog)
	{
		ContentText.text = Localization.Get(dialog.ContentKey);
		Icon.SetActive(dialog.DisplayIcon);
	}

	public void HideDialog()
	{
		ContentText.text = string.Empty;
		Icon.SetActive(false);
	}

	public Coroutine DoExplanation(List<TutorialDialog> dialogs)
	{
		return StartCoroutine(DoExplanation_IE(dialogs));
	}

	IEnumerator DoExplanation_IE(List<TutorialDialog> dialogs)
	{
		foreach (TutorialDialog dialog in dialogs)
		{
			DisplayDialog(dialog);
			yield return WaitTap_IE();
		}
		HideDialog();
	}

	// A tap on the screen, from the frame after the call.
	IEnumerator WaitTap_IE()
	{
		tappedNext = false;
		do
		{
			// Yielding before the check skips the frame of the call, so the tap that ended the
			// previous dialog isn't counted again.
			yield return null;
		}
		while (!tappedNext && !Input.GetMouseButtonDown(0));
	}

	public Coroutine DisplayTap(Transform target)
	{
		return StartCoroutine(DisplayTap_IE(target));
	}

	IEnumerator DisplayTap_IE(Transform target)
	{
		// TapTarget is non-null only while this wait runs.
		TapTarget = target;
		yield return WaitTap_IE();
		TapTarget = null;
	}

	public void DisplayAnswerButtons(string yes, string no, Action onYES, Action onNO)
	{
		YESText.text = yes;
		NOText.text = no;
		this.onYES = onYES;
		this.onNO = onNO;
	}

	public void OnTap_Next()
	{
		tappedNext = true;
	}

	public void OnTap_YES()
	{
		Answer(onYES);
	}

	public void OnTap_NO()
	{
		Answer(onNO);
	}

	void Answer(Action action)
	{
		YESText.text = NOText.text = string.Empty;
		// Both callbacks are cleared before the chosen one runs, so a repeated tap does nothing
		// and the action may set new buttons.
		onYES = onNO = null;
		if (action != null)
		{
			action();
		}
	}
}
