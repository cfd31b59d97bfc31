using System.Collections;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward row of the battle result: the reward's name and count, shown with a short appear animation.
/// </summary>
public class BattleResultEntry : MonoBehaviour
{
	const float AnimTime = 0.5f;

	public Text NameText;
	public Text NumText;

	float animTimer;

	public bool IsPlaying { get; private set; }

	public void Initialize(IRewardInfo reward)
	{
		NameText.text = RewardInfo.GetRewardName(reward);
		NumText.text = reward.num.ToString();
	}

	public Coroutine PlayAnim()
	{
		IsPlaying = true;
		return StartCoroutine(Anim_IE());
	}

	public void SkipAnimation()
	{
		animTimer = AnimTime;
	}

	IEnumerator Anim_IE()
	{
		for (animTimer = 0f; animTimer < AnimTime; animTimer += Time.deltaTime)
		{
			yield return null;
		}
		IsPlaying = false;
	}
}
