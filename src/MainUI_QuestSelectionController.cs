/*
 * Each activation rebuilds the list from a pool of entries, taking quests from the master quest
 * table that belong to the chapter stored in CurrentQuestModel. A tap writes the entry's quest
 * back to CurrentQuestModel, where the confirmation menu reads it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unlocked, open quests of the selected chapter; a tap picks the quest and opens its confirmation.
/// </summary>
public class MainUI_QuestSelectionController : AUIMenuEventListener
{
    public UIQuestEntry QuestEntryPrefab;
    public Transform EntryHolder;

    public List<UIQuestEntry> CurrentQuests = new List<UIQuestEntry>();

    private PoolSystem<UIQuestEntry> QuestEntryPool = new PoolSystem<UIQuestEntry>();

    public override Coroutine Initialize()
    {
        // Five entries are prepared before the first activation, and OnMenuActivate only draws
        // from this pool.
        QuestEntryPool.GeneratePoolFromPrefab(QuestEntryPrefab, 5, EntryHolder);
        return null;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        // Hiding every pooled entry and emptying the list first keeps quests of a previously shown
        // chapter off the screen.
        QuestEntryPool.DeactivateAll();
        CurrentQuests.Clear();
        Models.MasterData_Chapter chapter = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedChapter;
        foreach (Models.MasterData_Quest quest in MonoSingleton<WebModelData>.GetInstance.MasterData.Quests.Quests)
        {
            // With no chapter selected, nothing is listed. Entries follow the order of the master
            // quest table.
            if (chapter == null || quest.chapter_id != chapter.chapter_id || !quest.IsUnlocked || !quest.IsOpen)
            {
                continue;
            }
            UIQuestEntry entry = QuestEntryPool.Get();
            entry.Initialize(quest);
            // Removing the handler before adding it keeps a reused entry from calling it twice per
            // tap.
            entry.OnTapEntry -= OnTap_QuestEntry;
            entry.OnTapEntry += OnTap_QuestEntry;
            entry.gameObject.SetActive(true);
            CurrentQuests.Add(entry);
        }
    }

    public void OnTap_QuestEntry(UIEntry<Models.MasterData_Quest> entry)
    {
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest = entry.Model;
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.QuestConfirmation);
    }
}
