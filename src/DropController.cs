/*
 * Plays the first result stage: coin and experience figures, the experience gauge with any
 * rank-ups, then one animated entry per drop. DoAnim_IE drives the stage, and DoExp_IE splits the
 * gained experience across levels, running DoEXPGaugeAnim_IE per segment and writing level and
 * experience back to UserInfos. Each wait checks the scene's static TappedNext flag through
 * ShouldSkip, and only the scene controller clears it, so one tap skips the rest of the stage.
 * Initialize must run first to fill the quest name, gauge, rank and remaining experience.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Models;

public class DropController : MonoBehaviour
{
	/// <summary>
	/// Seconds for a full empty-to-full gauge sweep; segment durations scale from it.
	/// </summary>
	const float FullExpGaugeTime = 1f;

	public Text CoinText;
	public Text ExpText;
	public Text RankText;

	public Text QuestName;
	public Text MainMissionText;

	public BattleResultEntry BattleResultEntryPrefab;
	public Transform EntryHolder;

	public UIGauge ExpGauge;
	public Text RemainingExp;
	public RankUpController RankUpController;

	public void Initialize()
	{
		CoinText.text = string.Empty;
		ExpText.text = string.Empty;
		// Without a selected quest the name and mission texts are blanked.
		if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
		{
			QuestName.text = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.name;
			MainMissionText.text = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.QuestMission.name;
		}
		else
		{
			QuestName.text = string.Empty;
			MainMissionText.text = string.Empty;
		}

		ExpGauge.Value = MonoSingleton<WebModelData>.GetInstance.UserInfos.ExpRatio;
		RankText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.level.ToString();
		RemainingExp.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel.ToString();
	}

	public Coroutine DoAnim(Models.QuestRewardInfo questRewardInfo, List<MasterData_DropObject> dropItems)
	{
		return StartCoroutine(DoAnim_IE(questRewardInfo, dropItems));
	}

	/// <summary>
	/// ゲージを回して経験値を増やす / 目標の値と、レベルが上がる場合は価値を加算した後の値を、それぞれの目標の値を指定する
	/// </summary>
	IEnumerator DoEXPGaugeAnim_IE(float targetValue, float lerpTime, long expFrom, long expTo)
	{
		// Interpolates the gauge and the remaining-experience text from current values to the
		// targets over lerpTime seconds, playing the meter sound each frame; a lerpTime of 0 skips
		// the loop.
		var startValue = ExpGauge.Value;
		var timer = 0f;
		while (timer < lerpTime)
		{
			SoundManager.PlayCommonSE(Constants.UISEType.Meter);
			timer += Time.deltaTime;
			ExpGauge.Value = Mathf.Lerp(startValue, targetValue, timer / lerpTime);
			RemainingExp.text = Mathf.RoundToInt(Mathf.Lerp(expFrom, expTo, timer / lerpTime)).ToString();
			if (ShouldSkip)
			{
				break;
			}
			yield return null;
		}

		// Both skip and normal finish end on the exact targets, so a tap never leaves them
		// mid-way.
		SoundManager.StopAllSE();
		// スキップ可能だったらここで位置を調整させる
		ExpGauge.Value = targetValue;
		RemainingExp.text = expTo.ToString();
		yield return null;
	}

	IEnumerator DoExp_IE(QuestRewardInfo questRewardInfo)
	{
		var addExp = questRewardInfo.exp;
		// 残り経験値
		while (addExp > 0 && !WebModelData.GetInstance.UserInfos.IsMaxLevel)
		{
			// Each pass either fills the current level and ranks up, or spends all remaining
			// experience within it; the loop also stops at max level, leaving any leftover
			// unanimated.
			var currLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel;
			var expForRankUp = MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel;

			//  次のレベルアップ分の経験値以上積んでいたら、ランクアップ演出も
			if (addExp >= expForRankUp)
			{
				// ランクアップ分の時間を
				var lerpTime = Mathf.Lerp(0f, FullExpGaugeTime, (float)expForRankUp / (float)currLevel.required_exp);
				yield return StartCoroutine(DoEXPGaugeAnim_IE(FullExpGaugeTime, lerpTime, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel, 0));
				// レベルアップ分の経験値を引く
				addExp -= expForRankUp;

				// ランクアップ流す
				MonoSingleton<WebModelData>.GetInstance.UserInfos.level++;
				// Level and exp are updated here so the next pass reads the new level's figures;
				// with 70 gained in that example, 30 carries into the next pass.
				MonoSingleton<WebModelData>.GetInstance.UserInfos.exp = 0;
				RankText.text = (currLevel.level + 1).ToString();
				yield return RankUpController.DoRankUp(currLevel.level, currLevel.level + 1);
				// The gauge restarts empty and the text shows the new level's full requirement.
				ExpGauge.Value = 0f;
				RemainingExp.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp.ToString();
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				// 次のレベルで必要な分の経験値を積んだ際の到達するべき値
				var targetValue = (float)addExp / (float)currLevel.required_exp + MonoSingleton<WebModelData>.GetInstance.UserInfos.ExpRatio;
				// 倍率の判定
				var lerpTime = targetValue * FullExpGaugeTime;
				// Target is the current ratio plus addExp over required_exp, and the text counts
				// down by addExp; 30 of 100 from an empty gauge reaches 0.3 in 0.3 seconds.
				yield return StartCoroutine(DoEXPGaugeAnim_IE(targetValue, lerpTime, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel, MonoSingleton<WebModelData>.GetInstance.UserInfos.expUntilNextLevel - addExp));
				MonoSingleton<WebModelData>.GetInstance.UserInfos.exp += addExp;
				addExp = 0;
			}
		}
	}

	/// <summary>
	/// Sums num into an existing resultList entry with the same object_type and object_id, or
	/// appends a new copy; item entries (id 5, num 2) and (id 5, num 3) become one with num 5.
	/// </summary>
	void MergeDropReward(List<MasterData_DropObject> resultList, List<MasterData_DropObject> listToMerge)
	{
		for (int i = 0; i < listToMerge.Count; ++i)
		{
			var entry = resultList.Find(x => x.object_type == listToMerge[i].object_type && x.object_id == listToMerge[i].object_id);
			if (entry == null)
			{
				entry = new MasterData_DropObject();
				entry.object_type = listToMerge[i].object_type;
				entry.object_id = listToMerge[i].object_id;
				entry.num = listToMerge[i].num;
				resultList.Add(entry);
			}
			else
			{
				entry.num += listToMerge[i].num;
			}
		}
	}

	/// <summary>
	/// 今スキップ出来る時かどうか
	/// </summary>
	bool ShouldSkip
	{
		get
		{
			return BattleResultSceneController.TappedNext;
		}
	}

	/// <summary>
	/// 指定の時間経過するか、タップして進められるまで待つ
	/// </summary>
	IEnumerator WaitSkippableTime(float time)
	{
		// Counts the given seconds down by frame time, ending early once TappedNext is set.
		while (time > 0 && !this.ShouldSkip)
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator DoAnim_IE(QuestRewardInfo questRewardInfo, List<MasterData_DropObject> dropItems)
	{
		CoinText.text = questRewardInfo.coin.ToString();
		if (!ShouldSkip) {
			// 入力が飛んでくるまで待機
			yield return StartCoroutine(this.WaitSkippableTime(1f));
		}
		ExpText.text = questRewardInfo.exp.ToString();
		if (!this.ShouldSkip)
		{
			yield return StartCoroutine(this.WaitSkippableTime(1f));
		}

		// レベルがMAXLevelに達していない場合、経験値演出
		if (!MonoSingleton<WebModelData>.GetInstance.UserInfos.IsMaxLevel)
		{
			// 経験値の推移
			yield return StartCoroutine(DoExp_IE(questRewardInfo));
		}

		// Items and stones are pulled out, merged by id and appended back, so they follow every
		// other drop type in display order; this changes the passed list itself.
		var items = dropItems.FindAll(x => x.ObjectType == ApiConstants.ObjectTypes.Item);
		var stones = dropItems.FindAll(x => x.ObjectType == ApiConstants.ObjectTypes.Stone);
		dropItems.RemoveAll(x => x.ObjectType == ApiConstants.ObjectTypes.Item);
		dropItems.RemoveAll(x => x.ObjectType == ApiConstants.ObjectTypes.Stone);
		MergeDropReward(dropItems, items);
		MergeDropReward(dropItems, stones);
		for (int i = 0; i < dropItems.Count; ++i)
		{
			var newDropObj = GameObject.Instantiate<GameObject>(BattleResultEntryPrefab.gameObject);
			newDropObj.transform.SetParent(EntryHolder, false);
			var dropEntry = newDropObj.GetComponent<BattleResultEntry>();
			dropEntry.Initialize(dropItems[i]);
			SoundManager.PlayCommonSE(Constants.UISEType.GetItem);
			dropEntry.PlayAnim();
			// Each entry finishes before the next is created; once tapped, every remaining entry
			// is skipped as it starts.
			while (dropEntry.IsPlaying)
			{
				if (ShouldSkip)
				{
					dropEntry.SkipAnimation();
				}
				yield return null;
			}
		}
	}
}
