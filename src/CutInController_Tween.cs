/*
 * Cut-in driven by a UITweener; it ends when the tween factor reaches 1.
 */
using System.Collections;
using UnityEngine;

public class CutInController_Tween : ACutInController
{
	public UITweener Tween;

	protected override void Awake ()
	{
		base.Awake ();

		if (!IsPlaying) {
			Tween.ResetToBeginning ();
		}

	}

	/// <summary>
	/// A launch during playback restarts the tween, and the running coroutine keeps waiting until
	/// it finishes.
	/// </summary>
	protected override void OnPlayWhilePlaying ()
	{
		base.OnPlayWhilePlaying ();

		Tween.ResetToBeginning ();
		Tween.PlayForward ();
	}

	protected override IEnumerator OnPlayAnim_IE ()
	{
		Tween.ResetToBeginning ();
		Tween.PlayForward ();
		while (Tween.tweenFactor < 1) {
			yield return null;
		}
	}

}
