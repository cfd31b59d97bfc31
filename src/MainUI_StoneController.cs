using Models;
using UnityEngine;

/// <summary>
/// The player's stones as UIStoneEntry icons; a tap goes to OnTap_StoneEntry.
/// </summary>
public class MainUI_StoneController : AUIMenuEventListener
{
    public UIStoneEntry EntryPrefab;

    public Transform EntryHolder;

    private PoolSystem<UIStoneEntry> entryPool = new PoolSystem<UIStoneEntry>();

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        entryPool.GeneratePoolFromPrefab(EntryPrefab, 0, EntryHolder);
        entryPool.DeactivateAll();
        foreach (UserStone stone in MonoSingleton<WebModelData>.GetInstance.UserInfos.stone)
        {
            UIStoneEntry entry = entryPool.Get();
            // An icon keeps the count picked on it while it shows the same stone.
            entry.Initialize(stone.Stone, stone.num, entry.Stone == stone.Stone ? entry.SelectedCount : 0);
            entry.OnTapped -= OnTap_StoneEntry;
            entry.OnTapped += OnTap_StoneEntry;
            entry.gameObject.SetActive(true);
        }
    }

    protected virtual void OnTap_StoneEntry(UIStoneEntry stoneEntry)
    {
    }
}
