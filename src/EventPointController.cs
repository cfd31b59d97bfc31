/*
 * Shows the event-point panel: Initialize applies the event font and fills the gained, held and
 * total point texts for the selected event from UserInfos, and PlayAnimation waits for the
 * animator's End state before revealing the three point blocks half a second apart.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Models;

public class EventPointController : MonoBehaviour
{
	public Text EventPointText;
	public Text HavingEventPointText;
	public Text TotalEventPointText;

	public GameObject GetPointData;
	public GameObject HavePointData;
	public GameObject TotalPointData;

	public Animator animator;

	public bool IsPlaying
	{
		get;
		private set;
	}

	public void Initialize(int eventPoint)
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(gameObject);

		TextSettings(eventPoint);
	}

	void TextSettings(int eventPoint)
	{
		EventPointText.text = eventPoint.ToString();
		HavingEventPointText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID).ToString();
		TotalEventPointText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalEventPointCount(MonoSingleton<EventManager>.GetInstance.NowSelectEventID).ToString();
	}

	public IEnumerator PlayAnimation()
	{
		// Stays true from here until the last reveal finishes.
		IsPlaying = true;

		SoundManager.PlayCommonSE(Constants.UISEType.GetItem);
		animator.enabled = true;
		var state_info = animator.GetCurrentAnimatorStateInfo(0);
		// Polls layer 0 every frame; the loop ends only when the animator reaches a state named
		// End.
		while (!state_info.IsName("End"))
		{
			state_info = animator.GetCurrentAnimatorStateInfo(0);
			yield return null;
		}
		GetPointData.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		SoundManager.PlayCommonSE(Constants.UISEType.Change);
		HavePointData.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		SoundManager.PlayCommonSE(Constants.UISEType.Change);
		TotalPointData.SetActive(true);

		yield return new WaitForSeconds(0.5f);
		IsPlaying = false;
	}
}
