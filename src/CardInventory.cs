using System;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's cards as UICardEntry icons: in-deck cards locked, favourites marked, then the display filter of the
/// menu (which may lock more or hide), the chosen filter and sort. A tap on an icon raises OnTap_CardEntry.
/// </summary>
public class CardInventory : MonoBehaviour
{
    public UICardEntry EntryPrefab;

    public Transform EntryHolder;

    public UICardEntry RemoveEntry;

    public Text CountText;

    public List<UICardEntry> cardEntries = new List<UICardEntry>();

    public CardSortCache SortCache = new CardSortCache();

    private PoolSystem<UICardEntry> entryPool = new PoolSystem<UICardEntry>();

    private Func<UICardEntry, bool> displayFilter;

    public bool IsRefreshed { get; private set; }

    public event Action<UICardEntry> OnTap_CardEntry;

    private void Awake()
    {
        RemoveEntry.gameObject.SetActive(false);
        RemoveEntry.OnTapped += OnTapped;
        SortCache.OnConfirmWithArgs += (sort, filter) => Refresh();
    }

    public void SetDisplayFilter(Func<UICardEntry, bool> filter)
    {
        displayFilter = filter;
    }

    public void Refresh()
    {
        IsRefreshed = false;
        UserInfos userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        foreach (UICardEntry entry in entryPool.Pool)
        {
            entry.gameObject.SetActive(false);
        }
        cardEntries.Clear();
        if (entryPool.GetCount() == 0)
        {
            entryPool.GeneratePoolFromPrefab(EntryPrefab, 0, EntryHolder);
        }
        List<UICardEntry> hidden = new List<UICardEntry>();
        foreach (UserCard card in userInfos.card)
        {
            UICardEntry entry = entryPool.Get();
            // An icon keeps its pick mark while it shows the same card.
            bool picked = entry.Card == card && entry.SelectedIcon.gameObject.activeSelf;
            entry.Initialize(card);
            entry.SetSelectedIcon(picked);
            if (userInfos.AnyDeckContainsUserCard(card.id))
            {
                entry.SetLockMask(UICardEntry.LockMask.Lock_InDeck);
            }
            if ((displayFilter != null && !displayFilter(entry)) || !SortCache.TempCardFilter.FilterPredicate(entry))
            {
                // Held until every card has its icon, so a hidden card's icon is not handed to the next one.
                entry.gameObject.SetActive(true);
                hidden.Add(entry);
                continue;
            }
            entry.ClearEvents();
            entry.OnTapped += OnTapped;
            entry.gameObject.SetActive(true);
            cardEntries.Add(entry);
        }
        hidden.ForEach(x => x.gameObject.SetActive(false));
        cardEntries.Sort(SortCache.TempCardSort.Compare);
        RemoveEntry.transform.SetSiblingIndex(0);
        for (int i = 0; i < cardEntries.Count; i++)
        {
            cardEntries[i].transform.SetSiblingIndex(i + 1);
        }
        CountText.text = string.Format("{0}/{1}", userInfos.card.Count, userInfos.GetCardInventorySize());
        IsRefreshed = true;
    }

    private void OnTapped(UICardEntry entry)
    {
        if (OnTap_CardEntry != null)
        {
            OnTap_CardEntry(entry);
        }
    }
}
