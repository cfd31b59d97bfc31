/*
 * Each activation asks the server for support players and fills pooled entries from its answer.
 * IsProcessingRequest is true while that request runs. The current quest's selected supports are
 * cleared when the menu activates, and a tap sets them to exactly one player before opening the
 * deck selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The support players offered by the server for a solo quest; a tap picks one and opens the deck
/// selection.
/// </summary>
public class MainUI_SupportSelectionController : AUIMenuEventListener
{
    public ScrollRect ScrollRect;
    public UISupportEntry SupportEntryPrefab;
    public Transform EntryHolder;

    public List<UISupportEntry> Supports = new List<UISupportEntry>();

    public bool IsProcessingRequest { get; private set; }

    private PoolSystem<UISupportEntry> SupportEntryPool = new PoolSystem<UISupportEntry>();
    private APIGenericController APIController;

    public override Coroutine Initialize()
    {
        // The API controller is looked up on this same object, so it must be present there before
        // Initialize runs.
        APIController = GetComponent<APIGenericController>();
        SupportEntryPool.GeneratePoolFromPrefab(SupportEntryPrefab, 5, EntryHolder);
        return null;
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        SupportEntryPool.DeactivateAll();
        Supports.Clear();
        // Clearing this on every activation means that coming back to this menu drops a support
        // picked earlier.
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
        StartCoroutine(RequestSupports_IE());
    }

    private IEnumerator RequestSupports_IE()
    {
        IsProcessingRequest = true;
        Hashtable answer = null;
        // The handler keeps the answer only on NO_ERROR. Any error leaves it null, so the list
        // stays empty.
        System.Action<ApiConstants.RequestErrors, Hashtable> onResult = (error, data) => answer = error == ApiConstants.RequestErrors.NO_ERROR ? data : null;
        APIController.OnReceivedApiResult += onResult;
        yield return APIController.LaunchRequest("quest/support_list", new Hashtable(), true);
        // The handler is removed once the request has finished, so each run listens only to its
        // own request.
        APIController.OnReceivedApiResult -= onResult;
        IsProcessingRequest = false;
        if (answer == null)
        {
            yield break;
        }
        // The support value is converted to player infos, and entries appear in the order the
        // server sent them.
        foreach (Models.PlayerInfoModel support in (List<Models.PlayerInfoModel>)Models.WebModelBase.ConvertValue(answer["support"], typeof(List<Models.PlayerInfoModel>)))
        {
            UISupportEntry entry = SupportEntryPool.Get();
            entry.Initialize(support);
            entry.OnTapEntry -= OnTap_SupportEntry;
            entry.OnTapEntry += OnTap_SupportEntry;
            entry.gameObject.SetActive(true);
            Supports.Add(entry);
        }
    }

    public void OnTap_SupportEntry(UIEntry<Models.PlayerInfoModel> entry)
    {
        // Clearing the list before adding keeps exactly one support selected, even after earlier
        // taps.
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Clear();
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedSupports.Add(entry.Model);
        MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.DeckSelection);
    }
}
