/*
 * Shows the chapters of the area selected in WebModelData's quest model as pooled entries in a
 * paged scroll rect. RefreshMenu rebuilds the list only when that area differs from CurrArea, and
 * OnPrepareDeactivate clears CurrArea so every new activation rebuilds. Scrolling to a page scales
 * its entry up and writes its chapter back as SelectedChapter. Tapping an entry selects it and
 * replaces this menu with quest selection. Initialize must fill the pool before the first
 * activation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Models;

public class MainUI_ChapterSelectionController : AUIMenuEventListener
{
    // Public params
    public UIScrollRectSubDivision ScrollRect;

    public UIAreaEntry SelectedArea;

    public UIChapterEntry ChapterEntryPrefab;
    public Transform EntryHolder;

    // Private params
    private Models.MasterData_Area CurrArea;

    private PoolSystem<UIChapterEntry> ChapterEntryPool = new PoolSystem<UIChapterEntry>();
    /// <summary>
    /// Entries in scroll order, so a page index from ScrollRect indexes this list directly.
    /// </summary>
    private List<UIChapterEntry> Chapters = new List<UIChapterEntry>();

    /// <summary>
    /// Index of the entry currently scaled up, or -1 when none is.
    /// </summary>
    private int currentSelectedIndex = -1;

    void Awake()
    {

    }

    void OnEnable()
    {
        ScrollRect.OnChangeCurrSubDivision += OnChangeSubDivision;
    }

    void OnDisable()
    {
        ScrollRect.OnChangeCurrSubDivision -= OnChangeSubDivision;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
		if(!SimpleSingleton<MainSceneAccessoryController>.GetInstance.eventSceneCheck){
			SimpleSingleton<MainSceneAccessoryController>.GetInstance.SetStoryButtonVisible(true);
		}
        RefreshMenu();
    }

    public override void OnPrepareDeactivate()
    {
        base.OnPrepareDeactivate();
        SimpleSingleton<MainSceneAccessoryController>.GetInstance.SetStoryButtonVisible(false);
        CurrArea = null;
    }

    public override void OnGainFocus()
    {
        base.OnGainFocus();
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
    }

    public override Coroutine Initialize()
    {
        ChapterEntryPool.GeneratePoolFromPrefab(ChapterEntryPrefab, 5, EntryHolder);
        return null;
    }

    void RefreshMenu()
    {
        // When the area is unchanged, the existing entries and scroll position are kept.
        if (CurrArea != MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea)
        {
            SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea);
            int currentSelectIndex = 0;
            CurrArea = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea;
            SelectedArea.Initialize(CurrArea);

            // Deactivate all chapterEntry
            ChapterEntryPool.DeactivateAll();
            Chapters.Clear();

            List<Models.MasterData_Chapter> validChapters = getValidChapters(CurrArea);
            for (int i = 0; i < validChapters.Count; i++)
            {
                if(! validChapters[i].IsOpen)
                {
                    continue;
                }

                UIChapterEntry chapter = ChapterEntryPool.Get();
                // getValidChapters already keeps only open chapters, so nothing is skipped above
                // and i equals the entry's index in Chapters. If the stored chapter is the third
                // valid one, the scroll warps to 2; otherwise it warps to 0.
                if(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter != null && MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter == validChapters[i])
                {
                    currentSelectIndex = i;
                }
                chapter.Initialize(validChapters[i]);
                // Removing before adding keeps a reused pooled entry from calling the handler
                // twice.
                chapter.OnTapEntry -= OnTap_ChapterEntry;
                chapter.OnTapEntry += OnTap_ChapterEntry;
                chapter.gameObject.SetActive(true);

                Chapters.Add(chapter);
            }

            // Reset before OnChangeSubDivision so it does not reverse-tween an index from the old
            // list, which may now be out of range or point at a deactivated entry. With no open
            // chapters the call below does nothing, since 0 fails its range check.
            currentSelectedIndex = -1;
            ScrollRect.WarpToSubDivision(currentSelectIndex);
            OnChangeSubDivision(currentSelectIndex);
        }
    }

    private void OnChangeSubDivision(int newItemIndex)
    {
        if (newItemIndex >= 0 && newItemIndex < Chapters.Count)
        {
            if(currentSelectedIndex >= 0)
                Chapters[currentSelectedIndex].ScaleTweener.PlayReverse();

            Chapters[newItemIndex].ScaleTweener.PlayForward();

            currentSelectedIndex = newItemIndex;
            MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter = Chapters[newItemIndex].Model;
        }
    }

    // 有効なチャプターのモデルを取得する
    private List<Models.MasterData_Chapter> getValidChapters(Models.MasterData_Area area_data)
    {
        List<Models.MasterData_Chapter> validChapters = new List<Models.MasterData_Chapter>();
        // Keeps area order; a chapter must be both unlocked and open.
        foreach (Models.MasterData_Chapter chapter_data in area_data.Chapters)
        {
            if (chapter_data.IsUnlocked && chapter_data.IsOpen)
            {
                validChapters.Add(chapter_data);
            }
        }
        return validChapters;
    }
	
	public void OnTap_ChapterEntry(UIEntry<MasterData_Chapter> entry)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter = entry.Model;
		MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.QuestSelection);
    }

	public void OnTap_Story()
	{
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.ADVSelection);
	}
}
