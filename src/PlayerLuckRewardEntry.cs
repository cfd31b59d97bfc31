/*
 * Result row for one player's luck. It shows the player's name, total luck and first character as
 * a card, then spawns one reward entry for each luck reward. DoAnim plays those reward entries one
 * after another, each with a get-item sound, and callers can yield on it to wait for the whole
 * row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Models;

public class PlayerLuckRewardEntry : MonoBehaviour {
    public UICardEntry CardEntryPrefab;
    public Transform CardEntryHolder;

    public LuckRewardEntry LuckRewardEntry;
    public Transform Holder;

    private UICardEntry CardEntry;

    public UnityEngine.UI.Text Luck;
    public UnityEngine.UI.Text UserName;

    public GameObject BG;
    private List<LuckRewardEntry> luckRewardEntries = new List<LuckRewardEntry>();

    void Awake() {
        generateCardEntry();
    }

    private void generateCardEntry() {
        // Both Awake and Initialize call this method; the null check keeps it to a single card
        // entry.
        if (CardEntry == null) {
            var cardEntryObject = UnityEngine.Object.Instantiate(CardEntryPrefab.gameObject);
            cardEntryObject.transform.SetParent(CardEntryHolder, false);
            cardEntryObject.GetComponent<RectTransform>().Stretch();
            CardEntry = cardEntryObject.GetComponent<UICardEntry>();
        }
    }

    public void Initialize(PlayerInfoModel playerInfoModel, LuckRewardInfo luckRewardInfo) {
        generateCardEntry();
        Luck.text = playerInfoModel.GetTotalLuck().ToString();
        UserName.text = playerInfoModel.nickname;
        // Only the player's first character is shown.
        var model = new PlayerCharacterModel(playerInfoModel.characters[0]);
        CardEntry.Initialize(model);
        // A missing info object or reward list leaves the row without rewards.
        if (luckRewardInfo != null && luckRewardInfo.reward != null) {
            for (var i = 0; i < luckRewardInfo.reward.Count; i++) {
                var entryObject = UnityEngine.Object.Instantiate(LuckRewardEntry.gameObject);
                entryObject.transform.SetParent(Holder, false);
                var entry = entryObject.GetComponent<LuckRewardEntry>();
                entry.Initialize(luckRewardInfo.reward[i]);
                luckRewardEntries.Add(entry);
            }
        }
    }

    public Coroutine DoAnim() {
        return StartCoroutine(DoAnim_IE());
    }

    IEnumerator DoAnim_IE() {
        // With no rewards, the background is shown and the animation ends at once.
        if (luckRewardEntries.Count == 0) {
            if (!BG.gameObject.activeSelf) BG.gameObject.SetActive(true);
            yield break;
        }
        for (var i = 0; i < luckRewardEntries.Count; i++) {
            SoundManager.PlayCommonSE(Constants.UISEType.GetItem);
            yield return luckRewardEntries[i].PlayAnim();
        }
    }
}
