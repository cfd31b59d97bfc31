/*
 * Fills a pooled list with unlocked ADV entries each time its menu activates. The list is rebuilt
 * only on the first activation or when the selected chapter differs from the one last shown; with
 * no chapter selected, every ADV in master data is listed. Entries are ordered by descending sort
 * value, and tapping one starts it through ADVCheckController. The empty-text label is shown when
 * no entry is unlocked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_ADVSelectionController : MonoBehaviour
{
    public UIMenu TargetMenu;
    public UIADVEntry ADVEntryPrefab;
    public Transform EntryHolder;

    private PoolSystem<UIADVEntry> ADVEntryPool = new PoolSystem<UIADVEntry>();
    private bool initialized;
    private Models.MasterData_Chapter CurrChapter;

	public Text _empty_text;
	private bool m_IsStoryEmpty;

    #region monobehaviour
    private void Awake() {
		m_IsStoryEmpty = true;
		TargetMenu.OnActivateAction += RefreshMenu;
        ADVEntryPool.GeneratePoolFromPrefab(ADVEntryPrefab, 5, EntryHolder);
    }
    #endregion

    private void RefreshMenu() {
        // The initialized flag forces the first build even when both the selected chapter and
        // CurrChapter are null.
        if (CurrChapter != MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter || !initialized) {
            int displayedADVCount = 0;
            initialized = true;
            ADVEntryPool.DeactivateAll();

			List<Models.MasterData_Adv> advs = null;
            CurrChapter = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter;
			if (CurrChapter == null)
			{
				advs = MonoSingleton<WebModelData>.GetInstance.MasterData.Advs.Advs;
			} else {
				advs = CurrChapter.Advs;
			}
			advs = advs.OrderByDescending((Models.MasterData_Adv x) => x.sort).ToList<Models.MasterData_Adv>();

			for (int i = 0; i < advs.Count; i++) {
                if (!advs[i].IsUnlocked) {
                    continue;
                }

                UIADVEntry entry = ADVEntryPool.Get();
                displayedADVCount++;
                entry.Initialize(advs[i]);
                // Removing before adding leaves exactly one handler on a pooled entry that is
                // being reused.
                entry.OnTapEntry -= OnTap_ADVEntry;
                entry.OnTapEntry += OnTap_ADVEntry;
                entry.gameObject.SetActive(true);
            }

			// The empty state is recomputed only on a rebuild; otherwise the last value is reused
			// for the label.
			m_IsStoryEmpty = displayedADVCount <= 0;
        }

		if (_empty_text != null)
			_empty_text.enabled = m_IsStoryEmpty;
    }

    public void OnTap_ADVEntry(UIEntry<Models.MasterData_Adv> entry) {
        if(entry != null && entry.Model != null) {
            StartADV(entry.Model);
        }
    }

    public void StartADV(Models.MasterData_Adv advData) {
        SimpleSingleton<ADVCheckController>.GetInstance.StartADV(advData);
    }
}
