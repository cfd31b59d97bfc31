using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's overlay: shows explanations one after another, each until the player taps next.
/// </summary>
public class TutorialUIController : MonoSingleton<TutorialUIController>
{
	public Text ContentText;

	bool tappedNext;

	public void Activate()
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public Coroutine DoExplanation(List<TutorialDialog> dialogs)
	{
		return StartCoroutine(DoExplanation_IE(dialogs));
	}

	IEnumerator DoExplanation_IE(List<TutorialDialog> dialogs)
	{
		foreach (TutorialDialog dialog in dialogs)
		{
			ContentText.text = Localization.Get(dialog.ContentKey);
			tappedNext = false;
			while (!tappedNext)
			{
				yield return null;
			}
		}
	}

	public void OnTap_Next()
	{
		tappedNext = true;
	}
}
