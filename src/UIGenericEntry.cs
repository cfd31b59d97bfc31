/*
 * Shows one of several entry kinds (item, ticket, card, gadget, stone, character status) in a
 * single slot. Each Initialize overload creates the matching prefab under holder the first time it
 * is needed, fills it, then activates it and hides every other instance already created. Reward
 * descriptions are first resolved through WebModelData master data into a concrete model and then
 * passed to those overloads. Taps from the child entries this class subscribes to are forwarded as
 * its own OnTapped event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGenericEntry : MonoBehaviour
{
	private enum EntryType
	{
		None,
		ItemEntry,
		TicketEntry,
		CardEntry,
		StoneEntry,
		CharacterEntry,
		GadgetEntry
	}

	[SerializeField]
	private Transform holder;

	[SerializeField]
	private Image inputLockImage;

	[Space(10f)]
	[SerializeField]
	private UIItemEntry itemEntryPrefab;

	[SerializeField]
	private UITicketEntry ticketEntryPrefab;

	[SerializeField]
	private UICardEntry cardEntryPrefab;

	[SerializeField]
	private UIGadgetEntry gadgetEntryPrefab;

	[SerializeField]
	private UIStoneEntry stoneEntryPrefab;

	[SerializeField]
	private UICharacterStatusEntry characterEntryPrefab;

	private EntryType activeEntryType = EntryType.None;

	/// <summary>
	/// Holds every child entry created so far, keyed by kind. Each kind is added once, because its
	/// Generate method only runs while the matching property is null, and a second Add with the
	/// same key would throw.
	/// </summary>
	private Dictionary<EntryType, MonoBehaviour> entryTypePair = new Dictionary<EntryType, MonoBehaviour>();

	public UIItemEntry ItemEntry
	{
		get;
		private set;
	}

	public UITicketEntry TicketEntry
	{
		get;
		private set;
	}

	public UICardEntry CardEntry
	{
		get;
		private set;
	}

	public UIGadgetEntry GadgetEntry
	{
		get;
		private set;
	}

	public UIStoneEntry StoneEntry
	{
		get;
		private set;
	}

	public UICharacterStatusEntry CharacterStatusEntry
	{
		get;
		private set;
	}

	public event Action<UIGenericEntry> OnTapped;

	/// <summary>
	/// Instantiates the prefab, parents it to holder while keeping its local layout, stretches it
	/// to fill the slot and subscribes to its tap event. The other Generate methods repeat these
	/// steps for their own prefab.
	/// </summary>
	private void GenerateItemEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(itemEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		ItemEntry = entryObject.GetComponent<UIItemEntry>();
		ItemEntry.onTapEvent += OnTapEntry_Item;
		entryTypePair.Add(EntryType.ItemEntry, ItemEntry);
	}

	public void Initialize(Models.MasterData_Item item)
	{
		if (ItemEntry == null)
		{
			GenerateItemEntry();
		}
		ItemEntry.Initialize(item);
		ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
	}

	/// <summary>
	/// Unlike the single-argument overload, this one ignores a null item and leaves the active
	/// entry as it is.
	/// </summary>
	public void Initialize(Models.MasterData_Item item, int count)
	{
		if (item != null)
		{
			if (ItemEntry == null)
			{
				GenerateItemEntry();
			}
			ItemEntry.Initialize(item, count);
			ActivateTargetEntryAndDeactivateOthers(EntryType.ItemEntry);
		}
	}

	private void OnTapEntry_Item(UIItemEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateTicketEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(ticketEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		TicketEntry = entryObject.GetComponent<UITicketEntry>();
		entryTypePair.Add(EntryType.TicketEntry, TicketEntry);
	}

	public void Initialize(Models.MasterData_Ticket ticket, int count)
	{
		if (TicketEntry == null)
		{
			GenerateTicketEntry();
		}
		TicketEntry.Initialize(ticket, count);
		ActivateTargetEntryAndDeactivateOthers(EntryType.TicketEntry);
	}

	private void OnTapEntry_Ticket(UITicketEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateCardEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(cardEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		CardEntry = entryObject.GetComponent<UICardEntry>();
		CardEntry.OnTapped += OnTapEntry_Card;
		entryTypePair.Add(EntryType.CardEntry, CardEntry);
	}

	public void Initialize(Models.UserCard card)
	{
		if (CardEntry == null)
		{
			GenerateCardEntry();
		}
		CardEntry.Initialize(card);
		ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
	}

	/// <summary>
	/// Reuses the card entry created for UserCard, so card and character models share one instance.
	/// </summary>
	public void Initialize(Models.PlayerCharacterModel model)
	{
		if (CardEntry == null)
		{
			GenerateCardEntry();
		}
		CardEntry.Initialize(model);
		ActivateTargetEntryAndDeactivateOthers(EntryType.CardEntry);
	}

	/// <summary>
	/// Copies the lesson reward's id, type and amount into a RewardInfo so it goes through the same
	/// reward dispatch below.
	/// </summary>
	public void Initialize(Models.MasterData_LessonRewardObject rewardObj)
	{
		Models.RewardInfo rewardInfo = new Models.RewardInfo();
		rewardInfo.object_id = rewardObj.object_id;
		rewardInfo.object_type = rewardObj.object_type;
		rewardInfo.num = rewardObj.num;
		Initialize(rewardInfo);
	}

	/// <summary>
	/// Looks up master data for info.object_id according to ObjectType and calls the matching
	/// overload. A card reward is shown through the card entry as a PlayerCharacterModel built with
	/// the user's character level for that card. An unknown type only logs an error and leaves the
	/// slot unchanged.
	/// </summary>
	public void Initialize(Models.IRewardInfo info)
	{
		switch (info.ObjectType)
		{
		case ApiConstants.ObjectTypes.Card:
		{
			Models.MasterData_Card cardForCardId = MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(info.object_id);
			int userCharacterLevelForCard = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(cardForCardId);
			Models.PlayerCharacterModel character = new Models.PlayerCharacterModel(cardForCardId, 1, userCharacterLevelForCard);
			Initialize(character);
			break;
		}
		case ApiConstants.ObjectTypes.Gadget:
		{
			Models.MasterData_Gadget gadgetForGadgetId = MonoSingleton<WebModelData>.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(info.object_id);
			Models.GadgetDataModel gadget = new Models.GadgetDataModel(gadgetForGadgetId, 1);
			Initialize(gadget);
			break;
		}
		case ApiConstants.ObjectTypes.Item:
		{
			Models.MasterData_Item itemForItemID = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(info.object_id);
			// A missing item is skipped, so the slot keeps whatever it showed last.
			if (itemForItemID != null)
			{
				Initialize(itemForItemID, info.num);
			}
			break;
		}
		case ApiConstants.ObjectTypes.Stone:
		{
			Models.MasterData_Stone stoneForStoneID = MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(info.object_id);
			Initialize(stoneForStoneID, info.num);
			break;
		}
		case ApiConstants.ObjectTypes.Ticket:
		{
			Models.MasterData_Ticket masterData_Ticket = MonoSingleton<WebModelData>.GetInstance.MasterData.Tickets.GetMasterData_Ticket(info.object_id);
			Initialize(masterData_Ticket, info.num);
			break;
		}
		default:
			Debug.LogError("Unsupported object type : " + info.ObjectType);
			break;
		}
	}

	private void OnTapEntry_Card(UICardEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateGadgetEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(gadgetEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		GadgetEntry = entryObject.GetComponent<UIGadgetEntry>();
		entryTypePair.Add(EntryType.GadgetEntry, GadgetEntry);
	}

	public void Initialize(Models.UserGadget gadget)
	{
		if (GadgetEntry == null)
		{
			GenerateGadgetEntry();
		}
		GadgetEntry.Initialize(gadget);
		ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
	}

	public void Initialize(Models.GadgetDataModel model)
	{
		if (GadgetEntry == null)
		{
			GenerateGadgetEntry();
		}
		GadgetEntry.Initialize(model);
		ActivateTargetEntryAndDeactivateOthers(EntryType.GadgetEntry);
	}

	private void GenerateStoneEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(stoneEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		StoneEntry = entryObject.GetComponent<UIStoneEntry>();
		StoneEntry.OnTapped += OnTapEntry_Stone;
		entryTypePair.Add(EntryType.StoneEntry, StoneEntry);
	}

	public void Initialize(Models.MasterData_Stone stone, int count)
	{
		if (StoneEntry == null)
		{
			GenerateStoneEntry();
		}
		// Passes 0 as the second argument and hides the total-count display, leaving the reward
		// count.
		StoneEntry.Initialize(stone, 0, count);
		StoneEntry.IsTotalCountVisible = false;
		ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
	}

	public void Initialize(Models.UserStone stone)
	{
		if (StoneEntry == null)
		{
			GenerateStoneEntry();
		}
		StoneEntry.Initialize(stone);
		ActivateTargetEntryAndDeactivateOthers(EntryType.StoneEntry);
	}

	private void OnTapEntry_Stone(UIStoneEntry entry)
	{
		OnTapEntry();
	}

	private void GenerateCharacterStatusEntry()
	{
		GameObject entryObject = UnityEngine.Object.Instantiate(characterEntryPrefab.gameObject);
		entryObject.transform.SetParent(holder, worldPositionStays: false);
		entryObject.GetComponent<RectTransform>().Stretch();
		CharacterStatusEntry = entryObject.GetComponent<UICharacterStatusEntry>();
		entryTypePair.Add(EntryType.CharacterEntry, CharacterStatusEntry);
	}

	public void Initialize(Models.UserCharacter character)
	{
		if (CharacterStatusEntry == null)
		{
			GenerateCharacterStatusEntry();
		}
		CharacterStatusEntry.Initialize(character);
		// Removing before adding keeps exactly one subscription even though this runs on every
		// re-initialisation, so one tap raises OnTapped once.
		CharacterStatusEntry.OnTapEntry -= OnTapEntry_Character;
		CharacterStatusEntry.OnTapEntry += OnTapEntry_Character;
		ActivateTargetEntryAndDeactivateOthers(EntryType.CharacterEntry);
	}

	private void OnTapEntry_Character(UIEntry<Models.UserCharacter> entry)
	{
		OnTapEntry();
	}

	/// <summary>
	/// Enables the entry whose key equals type and disables the rest, skipping destroyed ones.
	/// Kinds never created are not in the dictionary, so they need no handling. For example, after
	/// an item and then a stone were shown, showing the item again re-enables the item and hides
	/// the stone.
	/// </summary>
	private void ActivateTargetEntryAndDeactivateOthers(EntryType type)
	{
		if (entryTypePair == null)
		{
			return;
		}
		foreach (KeyValuePair<EntryType, MonoBehaviour> item in entryTypePair)
		{
			if (!(item.Value == null) && !(item.Value.gameObject == null))
			{
				item.Value.gameObject.SetActiveSafe(item.Key == type);
			}
		}
		activeEntryType = type;
	}

	public void SetActiveInputLockImage(bool active)
	{
		inputLockImage.gameObject.SetActive(active);
	}

	/// <summary>
	/// Raises OnTapped with this wrapper rather than the child, so listeners need not know which
	/// entry kind was tapped.
	/// </summary>
	private void OnTapEntry()
	{
		if (this.OnTapped != null)
		{
			this.OnTapped(this);
		}
	}
}
