/*
 * Runs the gacha screen: one pooled page per open gacha in a paged scroll view, with the
 * description of the page in view faded in. A tap leads to a confirm dialog, inventory checks and
 * DoGacha_IE, which calls the draw API, plays a card or gadget animation, shows multi-item results
 * in the preloaded result menu and rebuilds the pages. TargetGacha is shared by the draw and
 * refreshEntries so the list returns to the drawn or banner-requested page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ画面
/// </summary>
public class MainUI_GachaController : AUIMenuEventListener
{
	[SerializeField]
	public MainUI_GachaEntry GachaEntryPrefab;
	[SerializeField]
	public Transform Holder;
	[SerializeField]
	public GachaAnimation_Card SpineGachaCutIn;
	[SerializeField]
	public GachaAnimation_Gadget GachaGadget;
	[SerializeField]
	public Text GachaDescriptionText;
    [SerializeField]
    public UITweener GachaDescriptionTweener;

	[SerializeField]
	public MainUI_Gacha_APIController APIController;
	[SerializeField]
	public UIScrollRectSubDivision ScrollRect;

    [SerializeField]
    public GameObject bg_holder;

	[NonSerialized]
	public List<MainUI_GachaEntry> GachaEntries = new List<MainUI_GachaEntry>();
	private PoolSystem<MainUI_GachaEntry> gachaEntryPool = new PoolSystem<MainUI_GachaEntry>();
	private MainUI_GachaResultController GachaResultController;

	private MasterData_Gacha TargetGacha;

	public bool IsExecutingGacha
	{
		get;
		private set;
	}

	void Awake()
	{
		// Every page change in the scroll view, including the explicit calls in refreshEntries,
		// swaps the description text.
		ScrollRect.OnChangeCurrSubDivision += OnChangeCurrSubDivision;
	}

	public override Coroutine Initialize()
	{
		return StartCoroutine(Initialize_IE());
	}

	IEnumerator Initialize_IE()
	{
		int gachaCount = WebModelData.GetInstance.MasterData.Gachas.Gachas.Count;
		// The pool is sized to the whole master list, closed gachas included, so every open gacha
		// can take an entry.
		gachaEntryPool.GeneratePoolFromPrefab(GachaEntryPrefab, gachaCount, Holder);

		// ガチャ結果画面を先にLoadUIしておく
		yield return MonoSingleton<UIMenuManager>.GetInstance.LoadUIMenu(UIMenuDefinitions.Menu.GashaResult);
        // The result controller is kept from the loaded menu so DoGacha_IE can hand it results
        // without loading again.
        UIMenu menu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.GashaResult);
        GachaResultController = menu.MenuEventListener as MainUI_GachaResultController;
	}

    void OnChangeCurrSubDivision(int subDivision)
    {
		// A page beyond the built entries, or an empty list, leaves the current description.
		if (GachaEntries.Count > 0 && subDivision < GachaEntries.Count)
		{
            string description = GachaEntries[subDivision].Gacha.description;
            // Stops only an earlier fade, so a draw in progress (DoGacha_IE) runs on.
            StopCoroutine("DoDescriptionFade_IE");
            StartCoroutine("DoDescriptionFade_IE", description);
		}
    }

    /// <summary>
    /// Fades the description out until the tween factor reaches 0, swaps the text while hidden,
    /// then fades back in.
    /// </summary>
    IEnumerator DoDescriptionFade_IE(string newText)
    {
        GachaDescriptionTweener.PlayReverse();

        while(GachaDescriptionTweener.tweenFactor > 0)
        {
            yield return null;
        }

        GachaDescriptionText.text = newText;

        GachaDescriptionTweener.PlayForward();
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        // Records that this menu set the scene background, so OnMenuDeactivate restores the scene
        // parts only in that case.
        m_UseBG = true;
        SimpleSingleton<MainSceneBGController>.GetInstance.SetSceneBG(MainSceneBGController.eSceneBGID.gasha_bg, bg_holder.transform);
        refreshEntries();
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();

        if(m_UseBG)
        {
            SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts();   
        }

        m_UseBG = false;
    }

	void generateGachaEntry(MasterData_Gacha gacha)
	{
		MainUI_GachaEntry gachaEntry = gachaEntryPool.Get();
		gachaEntry.Initialize(gacha);
		// Removing before adding keeps exactly one handler on a pooled entry that is reused across
		// refreshes.
		gachaEntry.OnTap_GachaButton -= OnTap_PlayButton;
		gachaEntry.OnTap_GachaButton += OnTap_PlayButton;
		gachaEntry.gameObject.SetActive(true);

		GachaEntries.Add(gachaEntry);
	}

	void refreshEntries()
	{
		// Rebuilds from nothing: the list is emptied and every pooled entry hidden before open
		// gachas take entries again in master order.
		GachaEntries.Clear();

		gachaEntryPool.DeactivateAll();

		for (int i = 0; i < WebModelData.GetInstance.MasterData.Gachas.Gachas.Count; i++)
		{
			MasterData_Gacha gacha = WebModelData.GetInstance.MasterData.Gachas.Gachas[i];
			if (gacha.IsOpen)
			{
				generateGachaEntry(gacha);
			}
		}

		bool scrollToTop = true;

		int parameter_id = SimpleSingleton<BannerManager>.GetInstance.GetParameterID();
		// A positive banner parameter selects a target gacha, but only if that gacha is among the
		// open entries.
		if (parameter_id > 0)
		{
			//ガチャIDを探す
			MainUI_GachaEntry targetGacha = GachaEntries.Find(x => x.Gacha.gacha_id == parameter_id);
			if (targetGacha != null)
			{
				TargetGacha = targetGacha.Gacha;
			}
		}

		// TargetGacha may also come from DoGacha_IE and is cleared once found; drawing the gacha
		// on page 2 brings the list back to page 2 with its description.
		if (TargetGacha != null)
		{
			int targetIndex = GachaEntries.FindIndex(x => (x.gameObject.activeSelf) && x.Gacha == TargetGacha);
			if (targetIndex >= 0)
			{
				scrollToTop = false;
				ScrollRect.WarpToSubDivision(targetIndex);
				TargetGacha = null;

                OnChangeCurrSubDivision(targetIndex);
			}
		}

		// No target, or one no longer open: show page 0 and its description.
		if (scrollToTop)
		{
			ScrollRect.WarpToTop();
            OnChangeCurrSubDivision(0);
		}
	}

	public void ScrollToGacha(MainUI_GachaEntry gachaEntry)
	{
		int gachaIndex = GachaEntries.IndexOf(gachaEntry);
		ScrollRect.GoToSubDivision(gachaIndex); 
	}

	// オーブ購入
	public void OnTap_PurchaseOrb()
	{
		DialogManager.OpenDialog_Shop();
	}

	public void OnTap_Rate()
	{
		if (GachaEntries.Count  > 0 && ScrollRect.CurrSubDivision < GachaEntries.Count)
		{
			int gacha_id = GachaEntries[ScrollRect.CurrSubDivision].Gacha.gacha_id;
			if (gacha_id > 0)
			{
				string contents_url = string.Format(GameConfig.GachaID_URL, gacha_id);
				DialogManager.OpenDialog_WebView(contents_url, Localization.Get("WebView_Title_GashaRate"));
			}
		}
	}

	void OnTap_PlayButton(MasterData_Gacha gacha, MasterData_GachaPrice gachaPrice)
	{
        if (gacha.IsOpen == false)
        {
            DialogManager.OpenDialog_OK(Localization.Get("Gasha_Open_Limit"), null);
            return;
        }

        MasterData_Item itemData = WebModelData.GetInstance.MasterData.Items.GetItemForItemID(gachaPrice.ConsumeItem);
        if (itemData != null)
        {
            // The confirm text receives draw count, cost and item name in that order; only the Yes
            // choice goes on to OnConfirm_Play.
            string dialogContext = string.Format(Localization.Get("Gasha_Play_Confirm"), gachaPrice.draw_count, gachaPrice.consume_num, itemData.name);
            DialogManager.OpenDialog_YESNO(dialogContext, () => OnConfirm_Play(gacha, gachaPrice));
        }
    }

    void OnConfirm_Play(MasterData_Gacha gacha, MasterData_GachaPrice gachaPrice)
    {
		int currCardCount = WebModelData.GetInstance.UserInfos.GetCardInventorySize();
		int currGadgetCount = WebModelData.GetInstance.UserInfos.GetGadgetInventorySize();

		// A draw is refused when the box is full.
		if (gacha.draw_type == (int)MasterData_Gacha.DrawType.GadgetOnly || gacha.draw_type == (int)MasterData_Gacha.DrawType.CardAndGadget)
		{
			// With a box size of 100 and 100 gadgets held, 100 <= 100 refuses the draw; a size of
			// 101 would allow it.
			if (currGadgetCount <= WebModelData.GetInstance.UserInfos.gadget.Count)
			{
				DialogManager.OpenDialog_OK(Localization.Get("ERROR_GADGET_MAX_COUNT"), null);
				return;
			}
		}
			
		if (gacha.draw_type == (int)MasterData_Gacha.DrawType.CardOnly || gacha.draw_type == (int)MasterData_Gacha.DrawType.CardAndGadget)
		{ 
			if (currCardCount <= WebModelData.GetInstance.UserInfos.card.Count)
			{
				DialogManager.OpenDialog_OK(Localization.Get("ERROR_CARD_MAX_COUNT"), null);
				return;
			}
		}

		StartCoroutine(DoGacha_IE(gacha, gachaPrice));
    }

	IEnumerator DoGacha_IE(MasterData_Gacha gacha, MasterData_GachaPrice gachaPrice)
	{
		// The flag stays set for the whole draw, failed calls included, and drops after the pages
		// are rebuilt.
		IsExecutingGacha = true;
        TargetGacha = gacha;

		// DoAPI yields until the request ends; Success becomes true only in OnApiSuccess.
		yield return APIController.DoAPI(gachaPrice);
		if (APIController.Success)
		{
			if(!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
			{
                SubTutorial_Gacha.SubTutorial_SetClear();
			}

            SoundManager.StopBGM();
            ApplicationManager.FreeMemoryIfNecessary();

			// 演出再生
			AGachaAnimation gachaAnimController = null;
			// Cards win: when both cards and gadgets arrive, only the card animation plays; with
			// neither, no animation runs.
			if (APIController.NewCards.Count > 0)
			{
				SpineGachaCutIn.PlayAnimation(APIController.NewCards, gacha.gacha_id);
				gachaAnimController = SpineGachaCutIn;
			}
			else if (APIController.NewGadgets.Count > 0)
			{
				GachaGadget.PlayAnimation(APIController.NewGadgets, gacha.gacha_id);
				gachaAnimController = GachaGadget;
			}

			if (gachaAnimController != null)
			{
				// Waiting here orders the steps: animation start, then result menu, then animation
				// end, then result display.
				while (!gachaAnimController.StartedAnimation)
				{
					yield return null;
				}
			}
			
			// ガチャ結果画面を開く
			bool openGachaResult = APIController.NewCards.Count > 1 || APIController.NewGadgets.Count > 1;
			if (openGachaResult)
			{
				yield return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.GashaResult);
			}

			if (gachaAnimController != null)
			{
				while (gachaAnimController.IsPlaying) 
				{ 
					yield return null;
				}
			}

			if (openGachaResult)
			{
				yield return GachaResultController.DoGachaResult(APIController.NewCards, APIController.NewGadgets, APIController.NewStones, APIController.NewBonuses);
			}
			SoundManager.PlayBGM("5", false);
		}

		// Runs after failures too, returning the list to the drawn gacha's page through
		// TargetGacha.
		refreshEntries();

		IsExecutingGacha = false;
	}

    public void OnTap_ContractButton()
    {
        DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS, Localization.Get("WebView_Title_Contract"));
    }
}
