/*
 * Shows one material slot for combining, which holds at most one card, gadget or stone entry, or
 * else an empty placeholder. Each child entry is instantiated from its prefab under Holder the
 * first time it is needed and then reused. Each Initialize overload activates its own entry and
 * hides the others, and Clear returns the slot to the empty state. Taps on any child or on the
 * empty slot are forwarded as a single OnTapped event that carries this slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UICardCombineMaterialEntry : MonoBehaviour
{
	public Transform Holder;
	public GameObject EmptySlotObj;
	public UICardEntry CardEntryPrefab;
	public UIGadgetEntry GadgetEntryPrefab;
	public UIStoneEntry StoneEntryPrefab;
	public GameObject Mask;

	/// <summary>
	/// Created on demand and kept for reuse, so it stays null until the matching Initialize
	/// overload first runs.
	/// </summary>
	private UICardEntry CardEntry = null;
	private UIGadgetEntry GadgetEntry = null;
	private UIStoneEntry StoneEntry = null;

	public GameObject CountContainer;
	public Text CountStaticText;
	public Text CountText;


	private void generateCardEntry()
	{
		if (CardEntry == null)
		{
			var cardEntryGo = GameObject.Instantiate<GameObject>(CardEntryPrefab.gameObject);
			cardEntryGo.transform.SetParent(Holder, false);
			cardEntryGo.GetComponent<RectTransform>().Stretch();
			CardEntry = cardEntryGo.GetComponent<UICardEntry>();
			// The tap subscription is added once, at creation, so initializing the slot again does
			// not stack handlers.
			CardEntry.OnTapped += OnTap_Card;
		}
	}

	private void generateGadgetEntry()
	{
		if (GadgetEntry == null)
		{
			var entryGo = GameObject.Instantiate<GameObject>(GadgetEntryPrefab.gameObject);
			entryGo.transform.SetParent(Holder, false);
			entryGo.GetComponent<RectTransform>().Stretch();
			GadgetEntry = entryGo.GetComponent<UIGadgetEntry>();
			GadgetEntry.OnTapped += OnTap_Gadget;
		}
	}

	private void generateStoneEntry()
	{
		if (StoneEntry == null)
		{
			var entryGo = GameObject.Instantiate<GameObject>(StoneEntryPrefab.gameObject);
			entryGo.transform.SetParent(Holder, false);
			entryGo.GetComponent<RectTransform>().Stretch();
			StoneEntry = entryGo.GetComponent<UIStoneEntry>();
			StoneEntry.IsTotalCountVisible = false;
			StoneEntry.OnTapped += OnTap_Stone;
		}
	}

	private void SetGOActive(GameObject target, bool active)
	{
		if (target != null)
		{
			target.SetActive(active);
		}
	}

	/// <summary>
	/// Overload for components, so callers can pass entries that may not exist yet. A null target
	/// skips the call, as in the GameObject version.
	/// </summary>
	private void SetGOActive<T>(T target, bool active)
		where T : MonoBehaviour
	{
		if (target != null)
		{
			SetGOActive(target.gameObject, active);
		}
	}


	public void Initialize(Models.UserCard card)
	{
		if (CardEntry == null)
		{
			generateCardEntry();
		}
		CardEntry.Initialize(card);
		SetGOActive(CardEntry, true);
		SetGOActive(GadgetEntry, false);
		SetGOActive(StoneEntry, false);
		SetGOActive(EmptySlotObj, false);
	}
	public void Initialize(Models.PlayerCharacterModel model)
	{
		if (CardEntry == null)
		{
			generateCardEntry();
		}
		CardEntry.Initialize(model);
		SetGOActive(CardEntry, true);
		SetGOActive(GadgetEntry, false);
		SetGOActive(StoneEntry, false);
		SetGOActive(EmptySlotObj, false);
	}

	public void Initialize(Models.UserGadget gadget)
	{
		if (GadgetEntry == null)
		{
			generateGadgetEntry();
		}
		GadgetEntry.Initialize(gadget);
		SetGOActive(CardEntry, false);
		SetGOActive(GadgetEntry, true);
		SetGOActive(StoneEntry, false);
		SetGOActive(EmptySlotObj, false);
	}
	public void Initialize(Models.GadgetDataModel gadget)
	{
		if (GadgetEntry == null)
		{
			generateGadgetEntry();
		}
		GadgetEntry.Initialize(gadget);
		SetGOActive(CardEntry, false);
		SetGOActive(GadgetEntry, true);
		SetGOActive(StoneEntry, false);
		SetGOActive(EmptySlotObj, false);
	}

	public void Initialize(Models.MasterData_Stone stone, int count)
	{
		if (StoneEntry == null)
		{
			generateStoneEntry();
		}

		StoneEntry.LockUseTextType(UIStoneEntry.eTextType.CROSS);
		// The second argument is passed as 0 and count as the third.
		StoneEntry.Initialize(stone, 0, count);
		SetGOActive(CardEntry, false);
		SetGOActive(GadgetEntry, false);
		SetGOActive(StoneEntry, true);
		SetGOActive(EmptySlotObj, false);
	}

	/// <summary>
	/// Only Clear hides the count again, because the Initialize overloads leave CountContainer as
	/// it is.
	/// </summary>
	public void SetCount(int count, Color color)
	{
		CountText.text = count.ToString();
		CountText.color = color;
		CountContainer.SetActiveSafe(true);
	}

	/// <summary>
	/// Mask and count are reset here but not by the Initialize overloads, so a slot reused for a
	/// new item keeps them until Clear or SetMaskVisible runs.
	/// </summary>
	public void Clear()
	{
		SetGOActive(CardEntry, false);
		SetGOActive(GadgetEntry, false);
		SetGOActive(StoneEntry, false);
		SetGOActive(EmptySlotObj, true);
		SetGOActive(Mask, false);
		SetGOActive(CountContainer, false);
	}

	public void SetMaskVisible(bool visible)
	{
		SetGOActive(Mask, visible);
	}


	private void DoTappedEvent()
	{
		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}

	/// <summary>
	/// Raises the same OnTapped event as taps on the card, gadget or stone entries, so listeners
	/// cannot tell from the event alone which one was tapped.
	/// </summary>
	public void OnTap_EmptySlot()
	{
		DoTappedEvent();
	}

	private void OnTap_Card(UICardEntry cardEntry)
	{
		DoTappedEvent();
	}
	private void OnTap_Stone(UIStoneEntry stoneEntry)
	{
		DoTappedEvent();
	}
	private void OnTap_Gadget(UIGadgetEntry gadgetEntry)
	{
		DoTappedEvent();
	}

	public event Action<UICardCombineMaterialEntry> OnTapped;
}
