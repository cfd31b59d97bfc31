/*
 * Lists the areas of the selected area type as pooled entries in a subdivided scroll view and
 * tracks which entry is centered. Entries are rebuilt only when the selected type changes. Areas
 * that are locked or not open are left out, and once the tutorial is finished area id 1 is left
 * out as well. When the centered entry changes, the previous entry scales back, the new one scales
 * up and its background is requested from MainSceneBGController. Tapping a normal area opens
 * chapter selection, while tapping an event area also picks its chapter, saves the event quest and
 * opens the event top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainUI_AreaSelectionController : AUIMenuEventListener {

    public UIScrollRectSubDivision ScrollRect;
    public UIAreaEntry AreaEntryPrefab;

    public Transform EntryHolder;

    private PoolSystem<UIAreaEntry> AreaEntryPool = new PoolSystem<UIAreaEntry>();
    private List<UIAreaEntry> Areas = new List<UIAreaEntry>();
    /// <summary>
    /// Starting at None means the first rebuild happens whenever the selected type is anything
    /// other than None.
    /// </summary>
    private Models.MasterData_Area.AreaTypes CurrentType = Models.MasterData_Area.AreaTypes.None;

    /// <summary>
    /// -1 means no entry is scaled up yet, so there is nothing to reverse.
    /// </summary>
    private int currentSelectedIndex = -1;

    #region monobehaviour

    private void Awake() {
    }

    private void OnEnable() {
        ScrollRect.OnChangeCurrSubDivision += OnChangeSubDivision;
    }

    private void OnDisable() {
        ScrollRect.OnChangeCurrSubDivision -= OnChangeSubDivision;
    }
    #endregion

    #region override
    public override void OnMenuActivate() {
        base.OnMenuActivate();
        MonoSingleton<UIMenuManager>.GetInstance.OnBack += OnTappedBack;
        RefreshMenu();
    }

    public override void OnMenuDeactivate() {
        base.OnMenuDeactivate();
        // Unsubscribing is skipped when no UIMenuManager instance exists.
        if (ASingleton<UIMenuManager>.HasInstance()) {
            MonoSingleton<UIMenuManager>.GetInstance.OnBack -= OnTappedBack;
        }
    }
    #endregion

    private bool displayArea(Models.MasterData_Area area) {
        if (area == null) {
            return false;
        }

        if (!area.IsUnlocked) {
            return false;
        }

        if (!area.IsOpen) {
            return false;
        }
        // ↑ここまでは、開放＆開催の(開放★)ストーリーが入っている.

        if (SimpleSingleton<TutorialManager>.GetInstance.IsFinished && area.area_id == 1) {   // Areaid1=はじめて
            return false;
        }

        return true;
    }

    private void RegenerateEntries() {
        List<Models.MasterData_Area> areas = MonoSingleton<WebModelData>.GetInstance.MasterData.Areas.GetAreasForType(MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType);
        if (this.CurrentType != MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType) {
            AreaEntryPool.DeactivateAll();
            this.Areas.Clear();
            this.CurrentType = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedAreaType;

            // Area id 1 gets episode 0, and the other displayed areas are numbered 1, 2, 3 in list
            // order; for example, displayed ids 1, 4 and 7 get 0, 1 and 2. The number is written
            // into the area model itself.
            int currentEpisodeNumber = 1;
            for (int i = 0; i < areas.Count; i++) {
                if (!displayArea(areas[i])) {
                    continue;
                }

                UIAreaEntry entry = AreaEntryPool.Get();
                int episodeNumber;
                if (areas[i].area_id == 1) {
                    episodeNumber = 0;    // area_id = 1 のものは<エピソード0> となるので、ここの表示はオフ
                } else {
                    episodeNumber = currentEpisodeNumber;
                    currentEpisodeNumber++;
                }
                areas[i].EpisodeNumber = episodeNumber;

                entry.Initialize(areas[i]);
                // Both handlers are removed because a reused pooled entry may have served either
                // kind of area.
                entry.OnTapEntry -= OnTap_AreaEntry;
                entry.OnTapEntry -= OnTap_EventAreaEntry;
                // @Eventのときはそれ用のやつ呼ぶ様に
                if (areas[i].event_id != 0) {
                    Models.MasterData_Event _masterData = MonoSingleton<WebModelData>.GetInstance.MasterData.Events.Events.Find(x => (x.event_id == areas[i].event_id));
                    entry.OnTapEntry += OnTap_EventAreaEntry;
                } else {   // Normal case
                    entry.OnTapEntry += OnTap_AreaEntry;
                }
                entry.gameObject.SetActive(true);
                this.Areas.Add(entry);
            }

            // Reset so that an index from the old list is never reversed on the new one.
            currentSelectedIndex = -1;
        }
    }

    public override Coroutine Initialize() {
        // The pool starts with 5 entries under EntryHolder before the first build.
        AreaEntryPool.GeneratePoolFromPrefab(AreaEntryPrefab, 5, EntryHolder);
        RegenerateEntries();
        return null;
    }

    private void OnChangeSubDivision(int newItemIndex) {
        // Out-of-range indices are ignored, which includes RefreshMenu's call with index 0 when
        // the list is empty.
        if (newItemIndex >= 0 && newItemIndex < Areas.Count) {

            if (this.currentSelectedIndex >= 0) {
                Areas[currentSelectedIndex].ScaleTweener.PlayReverse();
            }
            Areas[newItemIndex].ScaleTweener.PlayForward();
            currentSelectedIndex = newItemIndex;
            
            // SetBG ignores an area whose bg_id is already shown.
            SimpleSingleton<MainSceneBGController>.GetInstance.SetBG(Areas[newItemIndex].Model);
        }
    }

    private void OnTappedBack() {
        SimpleSingleton<MainSceneBGController>.GetInstance.ClearBG();
        if (CurrentType == Models.MasterData_Area.AreaTypes.Event)
        {
            //TOP画面表示時はBGMを変更する
            SoundManager.FadeOutFadeInBGM("2", SoundManager.DefaultFadeDuration);
        }
    }

    private void RefreshMenu() {
        RegenerateEntries();

        // Scrolling starts at the previously selected area when it is still listed, and at the
        // first entry otherwise.
        int indexBegin = 0;
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea != null) {
            for (int i = 0; i < Areas.Count; i++) {
                if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea == Areas[i].Model) {
                    indexBegin = i;
                    break;
                }
            }
        }
        ScrollRect.WarpToSubDivision(indexBegin);
        // Called directly so the highlight and background are set for indexBegin here rather than
        // being left to the scroll event.
        OnChangeSubDivision(indexBegin);
    }

    public void OnTap_AreaEntry(UIEntry<Models.MasterData_Area> entry) {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea = entry.Model;
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.ChapterSelection);
    }
    
    // @Event
    public void OnTap_EventAreaEntry(UIEntry<Models.MasterData_Area> entry) {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedArea = entry.Model;
        // Find takes the first chapter whose area_id matches, or null when none does.
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter = MonoSingleton<WebModelData>.GetInstance.MasterData.Chapters.Chapters.Find(x => (x.area_id == entry.Model.area_id));

        MonoSingleton<EventManager>.GetInstance.SaveEventQuest();

        // Event top tohbu.
        MonoSingleton<UIMenuManager>.GetInstance.OpenEventTop(true);

    }    // End of OnTap_EventAreaEntry
}  // End of class
