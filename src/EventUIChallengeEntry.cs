/*
 * Shows one challenge as a list entry: its name, description, a cleared or not-cleared icon, a
 * progress gauge with count text, and its first reward. The cleared state and progress come from
 * the user's in-progress challenge record when one exists. Otherwise the master data's IsCleared
 * flag is used, and the gauge is shown as either full or empty. The three nested serializable
 * helpers each own one part of the display and ignore any UI references left unassigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventUIChallengeEntry : UIEntry<Models.MasterData_Challenge> {

    public Text ChallengeTitleText;
    public Text ChallengeDescrText;

    public bool IsCleared { get; private set; }

    [Serializable]
    private class ChallengeStateIcons {

        public Image Complete;
        public Image InComplete;

        /// <summary>
        /// Exactly one of the two icons is shown: Complete when complete is true, InComplete
        /// otherwise.
        /// </summary>
        public void SetIcon(bool complete) {
            var completeState = true;
            if (Complete != null) {
                Complete.gameObject.SetActiveSafe(complete == completeState);
            }
            if (InComplete != null) {
                InComplete.gameObject.SetActiveSafe(complete != completeState);
            }
        }
    }

    [SerializeField]
    private ChallengeStateIcons StateIcons;

    [Serializable]
    private class ChallengeRewardDisplay {

        public EventUIGenericEntry GenericEntryPrefab;
        public Transform Holder;

        public Text RewardText;

        private EventUIGenericEntry GenericEntry;

        /// <summary>
        /// The generic entry is created under Holder on the first call and then reused, so
        /// refreshing the same list entry does not add more children.
        /// </summary>
        public void SetReward(Models.MasterData_ChallengeReward challengeReward) {
            CheckGenericEntry();
            if (GenericEntry == null) {
                var go = UnityEngine.Object.Instantiate(GenericEntryPrefab.gameObject);
                go.transform.SetParent(Holder, false);
                go.GetComponent<RectTransform>().Stretch();
                GenericEntry = go.GetComponent<EventUIGenericEntry>();
            }

            GenericEntry.gameObject.SetActive(true);
            GenericEntry.Initialize(challengeReward);
            
            if (RewardText != null) {
                var rewardName = Models.RewardInfo.GetRewardName(challengeReward);
                // A count of 1 shows only the name. Otherwise a count of 3 gives "name × 3".
                if (challengeReward.num == 1) {
                    RewardText.text = rewardName;
                }
                else {
                    RewardText.text = string.Format("{0} × {1}", rewardName, challengeReward.num);
                }
            }
        }

        /// <summary>
        /// Hides the reward but keeps the instance so a later SetReward can reuse it.
        /// </summary>
        public void ClearReward() {
            if (GenericEntry != null) {
                GenericEntry.gameObject.SetActive(false);
            }
            if (RewardText != null) {
                RewardText.text = string.Empty;
            }
        }

        /// <summary>
        /// Falls back to the event manager's shared generic entry prefab when none is set in the
        /// inspector.
        /// </summary>
        private void CheckGenericEntry() {
            if (GenericEntryPrefab == null) {
                GenericEntryPrefab = MonoSingleton<EventManager>.GetInstance._event_generic_entry;
            }
        }
    }

    [SerializeField]
    private ChallengeRewardDisplay RewardDisplay;

    [Serializable]
    private class ChallengeCurrentStatusDisplay {

        public UIGauge Gauge;
        public Text CurrentCountText;
        
        /// <summary>
        /// The fill is the ratio of current to maximum: 3 of 10 gives 0.3 and the text "3 / 10". A
        /// maximum of 0 leaves the fill at 0 instead of dividing by zero.
        /// </summary>
        private void SetStatus(long currCount, long maxCount) {
            var current = 0.0f;
            if (maxCount > 0) {
                current = (float)currCount / (float)maxCount;
            }
            if (CurrentCountText != null) {
                CurrentCountText.text = string.Format("{0} / {1}", currCount, maxCount);
            }
            if (Gauge != null) {
                Gauge.SetValue(current);
            }
        }

        /// <summary>
        /// Without user progress, a cleared challenge with count 10 shows "10 / 10" and a full
        /// gauge. An uncleared one shows "0 / 10".
        /// </summary>
        public void SetStatus(Models.MasterData_Challenge challenge, bool cleared) {
            if (cleared) {
                SetStatus(challenge.count, challenge.count);    
            }
            else {
                SetStatus(0, challenge.count);
            }
        }

        /// <summary>
        /// The user's current count is compared against the challenge's target count.
        /// </summary>
        public void SetStatus(Models.UserChallengeInfo userChallengeInfo) {
            int current = 0;
            if (userChallengeInfo != null) {
                current = userChallengeInfo.count;
            }
            SetStatus(current, userChallengeInfo.Challenge.count);
        }
    }

    [SerializeField]
    private ChallengeCurrentStatusDisplay StatusDisplay;

    /// <summary>
    /// Applies the event font when the entry is created, before any text is set.
    /// </summary>
    private void Awake() {
        MonoSingleton<EventManager>.GetInstance.SetTextFont(gameObject);
    }

    public override void OnInitialize(Models.MasterData_Challenge model) {

        // An in-progress record, when found, takes priority over the master data's cleared flag.
        var userChallengeInfo = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetDoingChallengeForID(model.challenge_id);
        if (userChallengeInfo == null) {
            IsCleared = model.IsCleared;
        }
        else {
            IsCleared = userChallengeInfo.IsCleared;
        }
        
        if (ChallengeTitleText != null) {
            ChallengeTitleText.text = model.name;
        }
        if (ChallengeDescrText != null) {
            ChallengeDescrText.text = model.description;
        }
        
        if (userChallengeInfo != null) {
            StateIcons.SetIcon(userChallengeInfo.IsCleared);
            StatusDisplay.SetStatus(userChallengeInfo);
        }
        else {
            StateIcons.SetIcon(IsCleared);
            StatusDisplay.SetStatus(model, IsCleared);
        }
        
        // The same prefab fallback as CheckGenericEntry, checked here so the condition below sees
        // it.
        if (RewardDisplay.GenericEntryPrefab == null) {
            RewardDisplay.GenericEntryPrefab = MonoSingleton<EventManager>.GetInstance._event_generic_entry;
        }
        // Only the first reward is shown. A challenge with no rewards, or no prefab available,
        // shows an empty reward area.
        if (RewardDisplay.GenericEntryPrefab != null && model.ChallengeRewards.Count > 0) {
            RewardDisplay.SetReward(model.ChallengeRewards[0]); 
        }
        else {
            RewardDisplay.ClearReward();
        }
    }

}
