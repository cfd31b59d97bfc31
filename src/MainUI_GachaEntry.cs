/*
 * Builds one gacha page: it shows the banner once downloaded, makes a pooled button per price,
 * adds an extra bulk button for free gachas based on the user's free points, and shows an end date
 * unless the period is a year or more away. Button taps are forwarded up through OnTap_GachaButton
 * with this page's gacha.
 */
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_GachaEntry : MonoBehaviour
{
	[SerializeField]
	public MainUI_GachaButtonEntry ButtonEntryPrefab;
	[SerializeField]
	public Transform Holder;
	[SerializeField]
	public RawImage Banner;
    [SerializeField]
    public UITweener BannerTweener;

    public GameObject GachaPeriod;
    private Text PeriodText;

	private PoolSystem<MainUI_GachaButtonEntry> entryPool = new PoolSystem<MainUI_GachaButtonEntry>();
	public List<MainUI_GachaButtonEntry> Buttons = new List<MainUI_GachaButtonEntry>();
	public MasterData_Gacha Gacha { get; private set; }

    private const int MaxFreePlay = 10;

	public event Action<MasterData_Gacha, MasterData_GachaPrice> OnTap_GachaButton;

	void generateButton(MasterData_GachaPrice gachaPrice)
	{
		MainUI_GachaButtonEntry gachaButton = entryPool.Get();
		gachaButton.Initialize(gachaPrice);
		gachaButton.OnTapEntry -= Entry_OnTapEntry;
		gachaButton.OnTapEntry += Entry_OnTapEntry;
		gachaButton.gameObject.SetActive(true);

		Buttons.Add(gachaButton);
	}

	void Awake()
	{
		// Two buttons are pooled up front; Initialize deactivates and reuses them for each gacha.
		entryPool.GeneratePoolFromPrefab(ButtonEntryPrefab, 2, Holder);
		BannerTweener.ResetToBeginning();
		PeriodText = GachaPeriod.transform.FindChild("Text").GetComponent<Text>();
	}

    /// <summary>
    /// Divides cost by draw count to get the cost of one draw, then how many draws the free points
    /// pay for, capped at maxPlay. E.g. cost 100 for 1 draw and 550 points give 5; 1500 points give
    /// 15, capped to 10; a per-draw cost of 0 gives 0.
    /// </summary>
    int GetMaxPlayWithFreePoints(MasterData_GachaPrice freePointGachaPrice, int maxPlay)
    {
        int maxSinglePlay = Mathf.FloorToInt((float)freePointGachaPrice.consume_num / (float)freePointGachaPrice.draw_count);
        if(maxSinglePlay > 0)
        {
            int currFreePoints = WebModelData.GetInstance.UserInfos.GetFreeGachaPoints();
            int maxPossiblePlay = Mathf.FloorToInt((float)currFreePoints / (float)maxSinglePlay);
            return Mathf.Min(maxPossiblePlay, maxPlay);
        }

        return 0;
    }

	public void Initialize(MasterData_Gacha gachaData)
	{
		Gacha = gachaData;

		if (!string.IsNullOrEmpty(gachaData.BannerURL))
		{
			// Run on BannerManager, the wait belongs to that object rather than this page.
			BannerManager.GetInstance.StartCoroutine(WaitForBanner_IE(gachaData.BannerURL));
		}

		entryPool.DeactivateAll();
		Buttons.Clear();

		for (int i = 0; i < Gacha.GachaPrices.Count; i++)
		{
			generateButton(Gacha.GachaPrices[i]);
		}

        if (Gacha.GachaType == MasterData_Gacha.Types.Free && Gacha.GachaPrices.Count > 0)
        {
            int maxPlay = GetMaxPlayWithFreePoints(Gacha.GachaPrices[0], MaxFreePlay);
            // Added only when the points cover two or more draws.
            if (maxPlay > 1)
            {
                MasterData_GachaPrice newGachaPrice = Gacha.GachaPrices[0].Clone();
                newGachaPrice.draw_count = maxPlay;
                // Integer math: a price of 100 for 1 draw with maxPlay 5 gives 100 / 1 * 5 = 500.
                newGachaPrice.consume_num = Gacha.GachaPrices[0].consume_num / Gacha.GachaPrices[0].draw_count * newGachaPrice.draw_count;

                generateButton(newGachaPrice);
            }
        }

		long currentTime = ApiManager.GetCurrentServerTimeStamp();
		MasterData_Period gachaPeriod = WebModelData.GetInstance.MasterData.Periods.Periods.Find(x => x.period_type == 1 && x.period_id == Gacha.gacha_id);
		// 1年以上先の終了日時は無期限として扱う
		if (gachaPeriod.closed_at >= (currentTime + 365 * 24 * 60 * 60))
		{
			GachaPeriod.SetActive(false);
		}
		else
		{
			GachaPeriod.SetActive(true);
			System.DateTime expireTime = ApiManager.ConvertTimes(gachaPeriod.closed_at);
			PeriodText.text = string.Format(Localization.Get("Gasha_Time_Limit"), expireTime.ToString("yyyy/MM/dd H:mm"));
		}
	}

	IEnumerator WaitForBanner_IE(string bannerURL)
	{
		if (!string.IsNullOrEmpty(bannerURL) && Banner != null)
		{
			Texture2D fetchedTexture = null;
			// A cached texture is used at once; otherwise it polls the download every frame and
			// looks again.
			bool exist = BannerManager.GetInstance.GetTextureForURL(bannerURL, out fetchedTexture);
			if (!exist)
			{
                // The banner stays transparent while its texture is still downloading.
                Banner.color = Color.clear;
				while (BannerManager.GetInstance.IsDownloading(bannerURL))
				{
					yield return null;
				}

				BannerManager.GetInstance.GetTextureForURL(bannerURL, out fetchedTexture);
			}

			if (fetchedTexture != null && Banner != null)
			{
                Banner.color = Color.white;
				Banner.texture = fetchedTexture;
                BannerTweener.PlayForward();
			}
		}
	}

	void Entry_OnTapEntry(UIEntry<MasterData_GachaPrice> entry)
	{
		if (OnTap_GachaButton != null)
		{
			OnTap_GachaButton(Gacha, entry.Model);
		}
	}
}
