/*
 * Shows a challenge row: title, description, a complete or incomplete icon, a progress gauge with
 * count text, and the first reward. Completion and progress come from the user's in-progress
 * record when one exists for the challenge id. Otherwise they come from the master data's own
 * cleared flag, in which case progress shows as either zero or full.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Models;

public class UIChallengeEntry : UIEntry<MasterData_Challenge>
{
	[Serializable]
	class ChallengeStateIcons
	{
		public Image Complete;
		public Image InComplete;

		public void SetIcon(bool complete)
		{
			// Exactly one of the two icons is active for any value of complete, provided both are
			// assigned.
			bool COMPLETE = true;

			if (Complete != null)
			{
				Complete.gameObject.SetActiveSafe(complete == COMPLETE);
			}
			if (InComplete != null)
			{
				InComplete.gameObject.SetActiveSafe(complete != COMPLETE);
			}
		}
	}

	[Serializable]
	class ChallengeRewardDisplay
	{
		public UIGenericEntry GenericEntryPrefab;
		public Transform Holder;
		public Text RewardText;

		private UIGenericEntry GenericEntry = null;

		public void SetReward(MasterData_ChallengeReward challengeReward)
		{
			if (GenericEntry == null)
			{
				var entryGo = GameObject.Instantiate<GameObject>(GenericEntryPrefab.gameObject);
				entryGo.transform.SetParent(Holder, false);
				entryGo.GetComponent<RectTransform>().Stretch();
				GenericEntry = entryGo.GetComponent<UIGenericEntry>();
			}

			GenericEntry.gameObject.SetActive(true);
			GenericEntry.Initialize(challengeReward);

			if (RewardText != null)
			{
				string name = Models.RewardInfo.GetRewardName(challengeReward);
				// A single item shows the name alone, while larger amounts append the count, as in
				// name × 5.
				if (challengeReward.num == 1)
				{
					RewardText.text = name;
				}
				else
				{
					RewardText.text = string.Format("{0} × {1}", name, challengeReward.num);
				}
			}
		}

		public void ClearReward()
		{
			if (GenericEntry != null)
			{
				GenericEntry.gameObject.SetActive(false);
			}
			if (RewardText != null)
			{
				RewardText.text = string.Empty;
			}
		}
	}

	[Serializable]
	class ChallengeCurrentStatusDisplay
	{
		public UIGauge Gauge;
		public Text CurrentCountText;
		
		void SetStatus(long currCount, long maxCount)
		{
			// The ratio stays 0 when maxCount is 0 or negative, which avoids division by zero. It
			// is not clamped, so a count above the maximum gives a ratio above 1.
			float ratio = 0.0f;
			if (maxCount > 0)
			{
				ratio = (float)currCount / (float)maxCount;
			}

			if (CurrentCountText != null)
			{
				CurrentCountText.text = string.Format("{0} / {1}", currCount, maxCount);
			}
			if (Gauge != null)
			{
				Gauge.SetValue(ratio);
			}
		}

		public void SetStatus(Models.MasterData_Challenge challenge, bool cleared)
		{
			if (cleared)
			{
				// Master data holds no partial progress, so a cleared challenge shows count of
				// count and any other shows 0 of count.
				SetStatus(challenge.count, challenge.count);
			}
			else
			{
				SetStatus(0, challenge.count);
			}
		}

		public void SetStatus(Models.UserChallengeInfo userChallengeInfo)
		{
			int currCount = 0;
			if (userChallengeInfo != null)
			{
				currCount = userChallengeInfo.count;
			}
			SetStatus(currCount, userChallengeInfo.Challenge.count);
		}
	}


	public Text ChallengeTitleText;
	public Text ChallengeDescrText;

	[SerializeField] private ChallengeStateIcons StateIcons;
	[SerializeField] private ChallengeRewardDisplay RewardDisplay;
	[SerializeField] private ChallengeCurrentStatusDisplay StatusDisplay;

	/// <summary>
	/// Set during OnInitialize from either the in-progress record or the master data.
	/// </summary>
	public bool IsCleared { get; private set; }

	public override void OnInitialize(MasterData_Challenge model)
	{
		// An in-progress record overrides the master data's cleared flag.
		var doingInfo = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetDoingChallengeForID(model.challenge_id);
		if (doingInfo == null)
		{
			IsCleared = model.IsCleared;
		}
		else
		{
			IsCleared = doingInfo.IsCleared;
		}

		if (ChallengeTitleText != null)
		{
			ChallengeTitleText.text = model.name;
		}
		if (ChallengeDescrText != null)
		{
			ChallengeDescrText.text = model.description;
		}

		if (doingInfo != null)
		{
			StateIcons.SetIcon(doingInfo.IsCleared);
			StatusDisplay.SetStatus(doingInfo);
		}
		else
		{
			StateIcons.SetIcon(IsCleared);
			StatusDisplay.SetStatus(model, IsCleared);
		}

		// Without a reward prefab, the reward area is left untouched.
		if (RewardDisplay.GenericEntryPrefab != null)
		{
			// Only the first reward is shown; a challenge with no rewards shows none.
			if (model.ChallengeRewards.Count > 0)
			{
				RewardDisplay.SetReward(model.ChallengeRewards[0]);
			}
			else
			{
				RewardDisplay.ClearReward();
			}
		}
	}
}
