/*
 * A single slot that can show any of several reward kinds: item, ticket, card, gadget, stone or
 * character. Each kind's entry is created from its own prefab the first time it is needed,
 * stretched to fill holder and registered in entryTypePair. Each Initialize overload fills the
 * matching entry and then shows it while hiding every other registered entry. The IRewardInfo
 * overload looks up master data by object type and passes it to the matching overload. OnTapped
 * re-raises taps from this slot, and the character entry's tap event is forwarded to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Models;

public class EventUIGenericEntry : MonoBehaviour {

    [SerializeField]
    private Transform holder;

    [SerializeField]
    private Image inputLockImage;

    [SerializeField]
    [Space(10)]
    private EventUIItemEntry itemEntryPrefab;
    public EventUIItemEntry ItemEntry { get; private set; }

    [SerializeField]
    private EventUITicketEntry ticketEntryPrefab;
    public EventUITicketEntry TicketEntry { get; private set; }

    [SerializeField]
    private EventUICardEntry cardEntryPrefab;
    public EventUICardEntry CardEntry { get; private set; }

    [SerializeField]
    private EventUIGadgetEntry gadgetEntryPrefab;
    public EventUIGadgetEntry GadgetEntry { get; private set; }

    [SerializeField]
    private EventUIStoneEntry stoneEntryPrefab;
    public EventUIStoneEntry StoneEntry { get; private set; }

    [SerializeField]
    private UICharacterStatusEntry characterEntryPrefab;
    public UICharacterStatusEntry CharacterStatusEntry { get; private set; }

    public event Action<EventUIGenericEntry> OnTapped;

    enum EntryType {
        None,
        ItemEntry,
        TicketEntry,
        CardEntry,
        StoneEntry,
        CharacterEntry,
        GadgetEntry,
    }
    /// <summary>
    /// The kind last made visible by ActivateTargetEntryAndDeactivateOthers.
    /// </summary>
    private EntryType activeEntryType;

    /// <summary>
    /// Holds one entry per kind. Dictionary.Add throws on a duplicate key, so each Generate method
    /// may run only while its property is still null, which every Initialize overload checks first.
    /// </summary>
    private Dictionary<EntryType, MonoBehaviour> entryTypePair = new Dictionary<EntryType, MonoBehaviour>();

    /// <summary>
    /// Instantiates without a parent, then calls SetParent with worldPositionStays false so the
    /// entry takes holder's local layout before it is stretched.
    /// </summary>
    private void GenerateItemEntry() {
        var go = UnityEngine.Object.Instantiate(itemEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        ItemEntry = go.GetComponent<EventUIItemEntry>();

        entryTypePair.Add(EntryType.ItemEntry, ItemEntry);
    }

    /// <summary>
    /// Creates the item entry on first use, fills it and makes it the only visible kind.
    /// </summary>
    public void Initialize(Models.MasterData_Item item) {
        if (ItemEntry == null) {
            GenerateItemEntry();
        }
        ItemEntry.Initialize(item);

        ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
    }

    /// <summary>
    /// A null item is ignored, which leaves whatever kind was shown before unchanged.
    /// </summary>
    public void Initialize(Models.MasterData_Item item, int count) {
        if (item != null) {
            if (ItemEntry == null) {
                GenerateItemEntry();
            }
            ItemEntry.Initialize(item, count);
            ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
        }
    }

    private void OnTapEntry_Item(EventUIItemEntry entry) {
        OnTapEntry();
    }

    private void GenerateTicketEntry() {
        var go = UnityEngine.Object.Instantiate(ticketEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        TicketEntry = go.GetComponent<EventUITicketEntry>();

        entryTypePair.Add(EntryType.TicketEntry, TicketEntry);
    }

    /// <summary>
    /// The ticket and its count go to the ticket entry, which then becomes the only visible kind.
    /// </summary>
    public void Initialize(MasterData_Ticket ticket, int count) {
        if (TicketEntry == null) {
            GenerateTicketEntry();
        }
        TicketEntry.Initialize(ticket, count);

        ActivateTargetEntryAndDeactivateOthers(EntryType.TicketEntry);
    }

    private void OnTapEntry_Ticket(EventUITicketEntry entry) {
        OnTapEntry();
    }

    private void GenerateCardEntry() {
        var go = UnityEngine.Object.Instantiate(cardEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        CardEntry = go.GetComponent<EventUICardEntry>();

        entryTypePair.Add(EntryType.CardEntry, CardEntry);
    }

    /// <summary>
    /// Card display from a user-owned card. It shares the card entry with the PlayerCharacterModel
    /// overload below.
    /// </summary>
    public void Initialize(UserCard card) {
        if (CardEntry == null) {
            GenerateCardEntry();
        }
        CardEntry.Initialize(card);

        ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
    }

    public void Initialize(PlayerCharacterModel model) {
        if (CardEntry == null) {
            GenerateCardEntry();
        }
        CardEntry.Initialize(model);

        ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
    }

    /// <summary>
    /// Copies the lesson reward's id, type and count into a RewardInfo so it follows the same
    /// dispatch as other rewards.
    /// </summary>
    public void Initialize(MasterData_LessonRewardObject rewardObj) {
        var info = new RewardInfo();
        info.object_id   = rewardObj.object_id;
        info.object_type = rewardObj.object_type;
        info.num         = rewardObj.num;

        Initialize(info);
    }

    /// <summary>
    /// Chooses the display by ObjectType. Card and gadget rewards are shown as models built from
    /// master data. Item, stone and ticket rewards are shown with info.num as their count.
    /// </summary>
    public void Initialize(IRewardInfo info) {
        switch (info.ObjectType) {
            case ApiConstants.ObjectTypes.Card: {
                var card = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(info.object_id);
                // The character level comes from the user's data for that card, so a card reward
                // shows the level the user already has.
                var characterLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(card);
                var characterModel = new PlayerCharacterModel(card, 1, characterLevel);
                Initialize(characterModel);
            }   break;
            case ApiConstants.ObjectTypes.Gadget: {
                var gadget = MonoSingleton<WebModelData>.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(info.object_id);
                var gadgetModel = new GadgetDataModel(gadget, 1);
                Initialize(gadgetModel);
            }   break;
            case ApiConstants.ObjectTypes.Item: {
                var item = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(info.object_id);
                // An item missing from master data is skipped, which leaves the previous display
                // in place.
                if (item != null) {
                    Initialize(item, info.num);
                }
            }   break;
            case ApiConstants.ObjectTypes.Stone: {
                var item = MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(info.object_id);
                Initialize(item, info.num);
            }   break;
            case ApiConstants.ObjectTypes.Ticket: {
                var item = MonoSingleton<WebModelData>.GetInstance.MasterData.Tickets.GetMasterData_Ticket(info.object_id);
                Initialize(item, info.num);
            }   break;
            // Any other object type is only logged, and the current display stays as it was.
            default:
                Debug.LogError("Unsupported object type : " + info.ObjectType);
                break;
        }
    }

    private void OnTapEntry_Card(EventUICardEntry entry) {
        OnTapEntry();
    }

    private void GenerateGadgetEntry() {
        var go = UnityEngine.Object.Instantiate(gadgetEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        GadgetEntry = go.GetComponent<EventUIGadgetEntry>();

        entryTypePair.Add(EntryType.GadgetEntry, GadgetEntry);
    }

    /// <summary>
    /// Gadget display from a user-owned gadget. It shares the gadget entry with the GadgetDataModel
    /// overload.
    /// </summary>
    public void Initialize(UserGadget gadget) {
        if (GadgetEntry == null) {
            GenerateGadgetEntry();
        }
        GadgetEntry.Initialize(gadget);

        ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
    }

    public void Initialize(GadgetDataModel model) {
        if (GadgetEntry == null) {
            GenerateGadgetEntry();
        }
        GadgetEntry.Initialize(model);

        ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
    }

    private void GenerateStoneEntry() {
        var go = UnityEngine.Object.Instantiate(stoneEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        StoneEntry = go.GetComponent<EventUIStoneEntry>();

        entryTypePair.Add(EntryType.StoneEntry, StoneEntry);
    }

    /// <summary>
    /// Uses the stone entry's three-argument Initialize with 0 as the middle argument, then hides
    /// its total-count display.
    /// </summary>
    public void Initialize(Models.MasterData_Stone stone, int count) {
        if (StoneEntry == null) {
            GenerateStoneEntry();
        }
        StoneEntry.Initialize(stone, 0, count);
        StoneEntry.IsTotalCountVisible = false;

        ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
    }

    /// <summary>
    /// Stone display from a user-owned stone. Its total-count setting is left as the stone entry
    /// sets it.
    /// </summary>
    public void Initialize(Models.UserStone stone) {
        if (StoneEntry == null) {
            GenerateStoneEntry();
        }
        StoneEntry.Initialize(stone);

        ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
    }

    private void OnTapEntry_Stone(EventUIStoneEntry entry) {
        OnTapEntry();
    }

    private void GenerateCharacterStatusEntry() {
        var go = UnityEngine.Object.Instantiate(characterEntryPrefab.gameObject);
        go.transform.SetParent(holder, false);
        go.GetComponent<RectTransform>().Stretch();

        CharacterStatusEntry = go.GetComponent<UICharacterStatusEntry>();

        entryTypePair.Add(EntryType.CharacterEntry, CharacterStatusEntry);
    }

    public void Initialize(UserCharacter character) {
        if (CharacterStatusEntry == null) {
            GenerateCharacterStatusEntry();
        }
        CharacterStatusEntry.Initialize(character);
        // Removing before adding keeps exactly one subscription, so repeated Initialize calls do
        // not raise OnTapped several times per tap.
        CharacterStatusEntry.OnTapEntry -= OnTapEntry_Character;
        CharacterStatusEntry.OnTapEntry += OnTapEntry_Character;

        ActivateTargetEntryAndDeactivateOthers(EntryType.CharacterEntry);
    }

    private void OnTapEntry_Character(UIEntry<UserCharacter> entry) {
        OnTapEntry();
    }

    /// <summary>
    /// Only kinds already created are in the dictionary, so kinds never used are not touched.
    /// Switching from item to stone hides the item entry and shows the stone entry.
    /// </summary>
    private void ActivateTargetEntryAndDeactivateOthers(EntryType type) {
        if (entryTypePair != null) {
            foreach (var entry in entryTypePair) {
                // Skips entries that have been destroyed, which Unity's null comparison reports as
                // null.
                if (entry.Value == null || entry.Value.gameObject == null) {
                    continue;
                }
                bool active = (entry.Key == type);
                entry.Value.gameObject.SetActiveSafe(active);
            }

            activeEntryType = type;
        }
    }

    /// <summary>
    /// inputLockImage must be assigned, because there is no null check here.
    /// </summary>
    public void SetActiveInputLockImage(bool active) {
        inputLockImage.gameObject.SetActive(active);
    }

    /// <summary>
    /// Raises OnTapped with this slot only when there is a subscriber.
    /// </summary>
    private void OnTapEntry() {
        if (OnTapped != null) {
            OnTapped(this);
        }
    }

}
