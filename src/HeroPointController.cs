/*
 * Fills and animates the hero point panel. TextSettings builds the breakdown: base points plus the
 * server's addition, a rarity rate, a party-size rate and a campaign rate, then the total and how
 * much of it fits under the hero point item's max count. Play_Animation reveals the per-player
 * entries and then the medal, with waits a tap on the result screen shortens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Models;
using System.Collections.Generic;

public class HeroPointController : MonoBehaviour
{
	public GameObject getMedal;

	public Text medalValue;
	public Text rarityTitle;
	public Text rarityRate;
	public Text isMultiTitle;
	public Text isMultiRate;
	public Text specialRate;
	public Text totalValue;
	public Text mediaFrameCount;
	public Text limitText;

	public List<GameObject> PlayerLuckEntries = new List<GameObject>();

	public void Initialize(int heroMedalCount, int addBasePoint)
	{
		TextSettings(heroMedalCount, addBasePoint);
	}

	void TextSettings(int heroMedalCount, int addBasePoint)
	{
		int baseHeroPoint = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.base_hero_point;
		int basepointTotal = baseHeroPoint + addBasePoint;
		// Held count from GetFreeGachaPoints, compared below with the HeroPoint item's max_count.
		int getFrameCount = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetFreeGachaPoints();
		int mediaFrameMax= (int)MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(MasterData_Item.Items.HeroPoint).max_count;
		int rarity = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.totalRarity;
		int multi = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.memberList.Count;
		float rarityRatio = 0f;
		float multiRatio = 0f;
		List<int> rarityKeys = new List<int>(Constants.RarityRate.Keys);
		limitText.text = string.Empty;
		//レアリティのレートを取得
		foreach (int key in rarityKeys)
		{
			// Takes the rate of the first key, in enumeration order, that is at least the party's
			// total rarity; if none qualifies the rate stays 0.
			if (key < rarity)
			{
				continue;
			}
			rarityRatio = Constants.RarityRate[key];
			break;
		}

		medalValue.text = string.Format(Localization.Get("BattleResult_GetCount"), basepointTotal);
		rarityTitle.text = string.Format(Localization.Get("BattleResult_RarityTitle"), rarity);
		rarityRate.text = string.Format(Localization.Get("BattleResult_Rate"), rarityRatio);

		//いっしょに戦った人数分のレートを取得
		if (multi <= 1)
		{
			isMultiTitle.text = string.Format(Localization.Get("BattleResult_MultiTitle"), "-");
			isMultiRate.text = "-";
		}
		else if (multi > 4)
		{
			// Parties above four members return here, leaving the multi, campaign, total and cap
			// texts unset.
			return;
		}
		else
		{
			List<int> multiKeys = new List<int>(Constants.MultiRate.Keys);
			foreach (int key in multiKeys)
			{
				// Uses the rate whose key equals the member count; a missing key leaves 0, later
				// treated as 1.
				if (key == multi)
				{
					multiRatio = Constants.MultiRate[key];
					break;
				}
			}
			isMultiTitle.text = string.Format(Localization.Get("BattleResult_MultiTitle"), multi);
			isMultiRate.text = string.Format(Localization.Get("BattleResult_Rate"), multiRatio);

		}

		//自分のイベント時間の場合レートを取得
		float campaignTotal = 0f;
		long nowTime = ApiManager.GetCurrentServerTimeStamp();
		List<MasterData_Quest_Campaign> campaigns = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.Campaigns.FindAll(x => x.type == QuestCampaignType.QuestRareDrop);
		if (campaigns.Count != 0)
		{
			foreach (MasterData_Quest_Campaign campaign in campaigns)
			{
				// Only campaigns whose open and close times include the server time count, and
				// their val values are summed.
				if (campaign.opened_at <= nowTime && nowTime <= campaign.closed_at)
				{
					campaignTotal += campaign.val;
				}
			}
		}
		// With no active campaign the factor becomes 1. Otherwise the summed val is a percentage.
		if (campaignTotal <= 0)
		{
			specialRate.text = "-";
			campaignTotal = 1f;
		}
		else
		{
			// Divides the sum in place before display, so a sum of 200 shows as rate 2 and the
			// factor below is 2.
			specialRate.text = string.Format(Localization.Get("BattleResult_Rate"), Mathf.Round(campaignTotal /= 100));
		}
		if (multiRatio <= 0)
		{
			multiRatio = 1f;
		}
		// The product serves as a check only: any difference from heroMedalCount is replaced by
		// that count, so the shown total equals heroMedalCount.
		basepointTotal = (int)(basepointTotal * (rarityRatio * multiRatio * campaignTotal));
		if (heroMedalCount != basepointTotal)
		{
			basepointTotal = heroMedalCount;
		}
		totalValue.text = string.Format(Localization.Get("BattleResult_GetCount"), basepointTotal);

		//結果
		int mediaFrame = basepointTotal;
		// Caps the displayed gain at the remaining room: with max 100, 90 held and 25 gained, the
		// limit text appears and 10 is shown.
		if (mediaFrameMax < getFrameCount + mediaFrame)
		{
			limitText.text = string.Format(Localization.Get("BattleResult_LimitTitle"), mediaFrameMax);
			if (mediaFrameMax - getFrameCount < mediaFrame)
			{
				mediaFrame = mediaFrameMax - getFrameCount;
			}
		}
		mediaFrameCount.text = string.Format(Localization.Get("BattleResult_TotalCount"), mediaFrame);
	}

	/// <summary>
	/// 今スキップできる時かどうか
	/// </summary>
	bool ShouldSkip
	{
		get
		{
			return BattleResultSceneController.TappedNext;
		}
	}

	/// <summary>
	/// 指定時間経過か、入力があるまで待つ
	/// </summary>
	IEnumerator WaitSkippableTime(float time)
	{
		// Counts seconds down per frame, stopping early once TappedNext is set.
		while (time > 0 && !this.ShouldSkip)
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}

	public IEnumerator Play_Animation()
	{
		// Each entry appears with a 0.3-second pause; after a tap the pauses are skipped.
		for (int i = 0; i < PlayerLuckEntries.Count; i++)
		{
			PlayerLuckEntries[i].gameObject.SetActive(true);
			SoundManager.PlayCommonSE(Constants.UISEType.Change);
			if (!ShouldSkip) {
				yield return StartCoroutine(this.WaitSkippableTime(0.3f));
			}
		}
		if (!ShouldSkip)
		{
			yield return StartCoroutine(this.WaitSkippableTime(1f));
		}
		SoundManager.PlayCommonSE(Constants.UISEType.Sell);
		getMedal.SetActive(true);

		// This final half-second is not shortened by a tap.
		yield return new WaitForSeconds(0.5f);
		yield return null;
	}
}
