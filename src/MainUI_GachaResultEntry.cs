/*
 * Pooled gacha result row. It plays its display state once per DoAnimation call while IsPlaying
 * stays true. SkipAnimation jumps the same state to its end, which lets a running PlayAnim_IE
 * finish on its next check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_GachaResultEntry : UICardCombineMaterialEntry
{
	Animator animator;
	const string AnimationStateName = "ResultEntry_Display";
	int animationStateID = -1;
	public bool IsPlaying { get; private set; }

	void Awake()
	{
		animator = GetComponent<Animator> ();
		// The state name is hashed once so each Play call can use the integer id.
		animationStateID = Animator.StringToHash (AnimationStateName);
	}

	public void DoAnimation ()
	{
		if (IsPlaying == false) {
			StartCoroutine (PlayAnim_IE ());
		}
	}

	public void SkipAnimation ()
	{
		animator.Play (animationStateID, 0, 1f);
	}


	IEnumerator PlayAnim_IE ()
	{
		IsPlaying = true;

		animator.Play (animationStateID);

		// normalizedTime reaching 1 marks the first full play-through or a skip to the end.
		while (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1f) {
			yield return null;
		}

		IsPlaying = false;
	}
}
