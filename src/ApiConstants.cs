using System.Collections.Generic;

/// <summary>
/// Codes and kinds shared by the server API and the models.
/// </summary>
public static class ApiConstants
{
	/// <summary>
	/// The "error" code of an API answer. 0 is success.
	/// </summary>
	public enum RequestErrors
	{
		NO_ERROR = 0,
		ERROR_WRONG_ACCOUNT = 1,
		ERROR_NO_SESSION = 2,
		ERROR_NOT_ENOUGH_ITEMS = 3,
		ERROR_NO_PRESENT = 4,
		ERROR_NO_REWARD = 5,
		ERROR_NO_USER = 6,
		ERROR_OVER_MAX_LIMIT = 10
	}

	/// <summary>
	/// The object_type of rewards, drops, shop objects and presents.
	/// </summary>
	public enum ObjectTypes
	{
		Card = 1,
		Gadget = 2,
		Item = 3,
		Stone = 4,
		Ticket = 5
	}

	/// <summary>
	/// A card's element_id; elements are 1-based, 0 is none.
	/// </summary>
	public enum CardElements
	{
		None = 0
	}

	public enum VoiceType
	{
		BATTLE_READY = 1
	}

	// Combine (card/combine, gadget/combine; the server counts alike): each card or gadget gives 100 exp a level, each
	// stone 500; the price is 100 coins a card, gadget or stone.
	public const int CombineExpPerLevel = 100;
	public const int CombineExpPerStone = 500;
	public const int CombinePricePerMaterial = 100;

	public static int GetCombinePrice(Models.IUserObject baseObject, List<UICardEntry> cards, List<UIGadgetEntry> gadgets, List<UIStoneEntry> stones)
	{
		int count = cards.Count + gadgets.Count;
		stones.ForEach(x => count += x.SelectedCount);
		return baseObject == null ? 0 : count * CombinePricePerMaterial;
	}

	public static int GetCombineExpGain(Models.IUserObject baseObject, List<UICardEntry> cards, List<UIGadgetEntry> gadgets, List<UIStoneEntry> stones)
	{
		int exp = 0;
		cards.ForEach(x => exp += x.Card.level * CombineExpPerLevel);
		gadgets.ForEach(x => exp += x.Gadget.level * CombineExpPerLevel);
		stones.ForEach(x => exp += x.SelectedCount * CombineExpPerStone);
		return baseObject == null ? 0 : exp;
	}

	/// <summary>
	/// Each material card of the base's character adds 1 luck, up to the card's max luck.
	/// </summary>
	public static int GetSimulatedLuck(Models.UserCard card, List<UICardEntry> cards)
	{
		int luck = card.luck + cards.FindAll(x => x.Card.Card.character_id == card.Card.character_id).Count;
		return System.Math.Min(luck, card.Card.max_luck);
	}
}
