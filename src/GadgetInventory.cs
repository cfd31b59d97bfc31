using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's gadgets as UIGadgetEntry icons: in-deck gadgets locked, favourites marked, then the display filter of the
/// menu (which may lock more or hide), the chosen filter and sort. A tap on an icon raises OnTap_GadgetEntry.
/// </summary>
public class GadgetInventory : MonoBehaviour
{
    public UIGadgetEntry EntryPrefab;

    public Transform EntryHolder;

    public UIGadgetEntry RemoveEntry;

    public Text CountText;

    public List<UIGadgetEntry> gadgetEntries = new List<UIGadgetEntry>();

    public CardSortCache SortCache = new CardSortCache();

    private PoolSystem<UIGadgetEntry> entryPool = new PoolSystem<UIGadgetEntry>();

    private Func<UIGadgetEntry, bool> displayFilter;

    public bool IsRefreshed { get; private set; }

    public event Action<UIGadgetEntry> OnTap_GadgetEntry;

    private void Awake()
    {
        RemoveEntry.gameObject.SetActive(false);
        RemoveEntry.OnTapped += OnTapped;
        SortCache.OnConfirmWithArgs += (sort, filter) => Refresh();
    }

    public void SetDisplayFilter(Func<UIGadgetEntry, bool> filter)
    {
        displayFilter = filter;
    }

    public void Refresh()
    {
        IsRefreshed = false;
        UserInfos userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        foreach (UIGadgetEntry entry in entryPool.Pool)
        {
            entry.gameObject.SetActive(false);
        }
        gadgetEntries.Clear();
        if (entryPool.GetCount() == 0)
        {
            entryPool.GeneratePoolFromPrefab(EntryPrefab, 0, EntryHolder);
        }
        List<UIGadgetEntry> hidden = new List<UIGadgetEntry>();
        foreach (UserGadget gadget in userInfos.gadget)
        {
            UIGadgetEntry entry = entryPool.Get();
            // An icon keeps its pick mark while it shows the same gadget.
            bool picked = entry.Gadget == gadget && entry.SelectedIcon.gameObject.activeSelf;
            entry.Initialize(gadget);
            entry.SetSelectedIcon(picked);
            if (userInfos.AnyDeckContainsGadget(gadget.id))
            {
                entry.SetLockMask(UIGadgetEntry.LockMask.Lock_InDeck);
            }
            if ((displayFilter != null && !displayFilter(entry)) || !SortCache.TempCardFilter.FilterPredicate(entry))
            {
                // Held until every gadget has its icon, so a hidden gadget's icon is not handed to the next one.
                entry.gameObject.SetActive(true);
                hidden.Add(entry);
                continue;
            }
            entry.ClearEvents();
            entry.OnTapped += OnTapped;
            entry.gameObject.SetActive(true);
            gadgetEntries.Add(entry);
        }
        hidden.ForEach(x => x.gameObject.SetActive(false));
        gadgetEntries.Sort(SortCache.TempCardSort.Compare);
        RemoveEntry.transform.SetSiblingIndex(0);
        for (int i = 0; i < gadgetEntries.Count; i++)
        {
            gadgetEntries[i].transform.SetSiblingIndex(i + 1);
        }
        CountText.text = string.Format("{0}/{1}", userInfos.gadget.Count, userInfos.GetGadgetInventorySize());
        IsRefreshed = true;
    }

    private void OnTapped(UIGadgetEntry entry)
    {
        if (OnTap_GadgetEntry != null)
        {
            OnTap_GadgetEntry(entry);
        }
    }
}
