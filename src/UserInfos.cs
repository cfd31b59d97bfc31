/*
 * Holds the signed-in player's account state as one model: profile fields, level and stamina, and
 * lists of items, stones, cards, gadgets, characters, decks, quests, lessons, tickets, friends and
 * challenge progress. Server responses arrive as Hashtables. The Merge, Replace and
 * AddNew...FromHashtable methods decode one section each and pass every entry through the matching
 * per-collection setter, such as SetItemCount, SetStoneCount, AddUserCard, AddUserTicket or
 * UpdateChallenge, which keep one entry per id. MergeRewardData and MergePresentData run a reward
 * section and the user section through MergeData in a fixed order. Limits that depend on level
 * come from the master-data row cached by UserLevel. Several methods act on the WebModelData
 * singleton's UserInfos rather than on this instance, so their writes land on whatever instance
 * that singleton holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

public class UserInfos : WebModelBase
{
	private const int MaxInventoryCount = 300;

	/// <summary>
	/// Starts most collections empty, so lookups and Count checks work before any server data is
	/// loaded. achievement, title and present are not created here, so AddAchievement, UpdateTitle
	/// and GetTitleIds need loading to have filled them first.
	/// </summary>
	public UserInfos()
	{
		item = new List<UserItemInfo>();
		login = new UserLoginInfos();
		quest = new List<UserQuestModel>();
		character = new List<UserCharacter>();
		card = new List<UserCard>();
		gadget = new List<UserGadget>();
		deck = new List<UserDeck>();
		stone = new List<UserStone>();
		lesson = new List<UserLesson>();
		ticket = new List<UserTicket>();
		friend = new List<UserFriendModel>();
		shop = new List<Shop_Model>();
		challenge_list = new UserChallengeContainer();
		news = new UserNews();
		// -1 is also the value RefreshStaminaData writes each time server stamina arrives, so it
		// acts as the reset state for the local timestamp.
		this.localStamina_ts = -1L;
	}

	public string session { get; set; }

	public string nickname { get; set; }

	public string view_id { get; set; }

	public string auth_key { get; set; }

	public string support_code { get; set; }

	public int tutorial { get; set; }

	public string google_account { get; set; }

	/// <summary>
	/// Taken from the master level row for the current level through the cached UserLevel, so it
	/// follows any level change on the next read.
	/// </summary>
	public int max_friend_num
	{
		get
		{
			return this.UserLevel.max_friend_num;
		}
	}

	public int role { get; set; }

	public int level { get; set; }

	public long exp { get; set; }

	/// <summary>
	/// Zero at max level. Otherwise it is the level row's required_exp minus exp. For example,
	/// required 500 and exp 320 give 180.
	/// </summary>
	public long expUntilNextLevel
	{
		get
		{
			long result = 0L;
			if (!this.IsMaxLevel)
			{
				result = this.UserLevel.required_exp - this.exp;
			}
			return result;
		}
	}

	public int stamina { get; set; }

	public int max_stamina
	{
		get
		{
			return this.UserLevel.max_stamina;
		}
	}

	/// <summary>
	/// Set only by RefreshStaminaData, from the server's stamina_ts value.
	/// </summary>
	public long stamina_ts { get; set; }

	public long localStamina_ts { get; set; }

	public List<UserItemInfo> item { get; set; }

	public UserLoginInfos login { get; set; }

	public List<UserQuestModel> quest { get; set; }

	public List<UserCharacter> character { get; set; }

	public List<UserCard> card { get; set; }

	public List<UserGadget> gadget { get; set; }

	public List<UserDeck> deck { get; set; }

	public List<UserStone> stone { get; set; }

	public List<UserLesson> lesson { get; set; }

	public List<UserTicket> ticket { get; set; }

	public List<UserFriendModel> friend { get; set; }

	public List<Shop_Model> shop { get; set; }

	public UserChallengeContainer challenge_list { get; set; }

	public int support { get; set; }

	public List<int> achievement { get; set; }

	public List<int> title { get; set; }

	public UserPresentContainer present { get; set; }

	public UserNews news { get; set; }

	/// <summary>
	/// Clamps CurrentDeckIndex into the valid range and writes the clamped value back, so an index
	/// left over from a larger deck list cannot go out of range. For example, index 5 with 3 decks
	/// becomes 2. Returns null when there are no decks.
	/// </summary>
	public UserDeck CurrentDeck
	{
		get
		{
			if (this.deck.Count > 0)
			{
				this.CurrentDeckIndex = Mathf.Clamp(this.CurrentDeckIndex, 0, this.deck.Count - 1);
				return this.deck[this.CurrentDeckIndex];
			}
			return null;
		}
	}

	/// <summary>
	/// support works as a 1-based deck number, and 0 or less falls back to the first deck. For
	/// example, support 2 reads deck[1]. Returns null when the deck list is empty.
	/// </summary>
	public UserDeck SupportDeck
	{
		get
		{
			if (this.deck.Count > 0)
			{
				UserDeck userDeck = new UserDeck();
				if (this.support > 0)
				{
					userDeck = this.deck[this.support - 1];
				}
				else
				{
					userDeck = this.deck[0];
				}
				return userDeck;
			}
			return null;
		}
	}

	/// <summary>
	/// Once the base class has filled the properties, the view id is saved to player prefs only
	/// when it is non-empty, so an empty value skips the save.
	/// </summary>
	public override void LoadData(Hashtable data)
	{
		base.LoadData(data);
		if (!string.IsNullOrEmpty(this.view_id))
		{
			PlayerPrefsHelper.SetViewID(this.view_id);
		}
	}

	/// <summary>
	/// Pads the deck list with blank decks until it reaches MaxDeckCount. Each new deck's deck_id
	/// is its 1-based position, and since deck_id - 1 equals Count, Insert appends. For example, 2
	/// decks and a max of 4 add deck_id 3 and 4. Decks beyond the max are not removed.
	/// </summary>
	public void GenerateDecks()
	{
		while (this.deck.Count < this.MaxDeckCount)
		{
			UserDeck userDeck = new UserDeck();
			userDeck.deck_id = this.deck.Count + 1;
			this.deck.Insert(userDeck.deck_id - 1, userDeck);
		}
	}

	/// <summary>
	/// Read and clamped by CurrentDeck. Nothing here keeps it in range between reads.
	/// </summary>
	public int CurrentDeckIndex;

	/// <summary>
	/// Never below 1, even when no level row is found or the row reports 0, so GenerateDecks leaves
	/// at least one deck.
	/// </summary>
	public int MaxDeckCount
	{
		get
		{
			if (this.UserLevel != null)
			{
				return Mathf.Max(this.UserLevel.max_deck_num, 1);
			}
			return 1;
		}
	}

	/// <summary>
	/// Fetches a new row from master data when the cache is empty or holds a different level. A
	/// level change from RefreshUserExpData therefore takes effect on the next read. A lookup that
	/// yields null leaves the cache empty, so the lookup is retried on every read.
	/// </summary>
	public MasterData_UserLevel UserLevel
	{
		get
		{
			if (this._cachedUserLevel == null || this._cachedUserLevel.level != this.level)
			{
				this._cachedUserLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(this.level);
			}
			return this._cachedUserLevel;
		}
	}

	/// <summary>
	/// Returns 1 at max level, and also when required_exp is 0 so it never divides by zero.
	/// Otherwise it returns exp over required_exp, for example 320 / 500 = 0.64. The numerator and
	/// denominator are read from the singleton's UserInfos, while the max-level test uses this
	/// instance.
	/// </summary>
	public float ExpRatio
	{
		get
		{
			float result = 1f;
			if (!this.IsMaxLevel && MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp > 0L)
			{
				result = (float)MonoSingleton<WebModelData>.GetInstance.UserInfos.exp / (float)MonoSingleton<WebModelData>.GetInstance.UserInfos.UserLevel.required_exp;
			}
			return result;
		}
	}

	/// <summary>
	/// The cap comes from the MaxUserLevel config and defaults to 99 when the config has no value.
	/// Because the test is &gt;=, a level above the cap also counts as max.
	/// </summary>
	public bool IsMaxLevel
	{
		get
		{
			int maxLevel = MonoSingleton<WebModelData>.GetInstance.MasterData.Configs.GetInt(MasterData_Configs.ConfigKeys.MaxUserLevel, 99);
			return this.level >= maxLevel;
		}
	}

	public bool AnyDeckContainsUserCard(int userCardID)
	{
		return this.deck.Exists((UserDeck x) => x.ContainsUserCard(userCardID));
	}

	public bool AnyDeckContainsGadget(int userGadgetID)
	{
		return this.deck.Exists((UserDeck x) => x.ContainsGadget(userGadgetID));
	}

	/// <summary>
	/// Compares with &gt;= because SetStamina has no upper bound, so stamina over the maximum still
	/// counts as full.
	/// </summary>
	public bool IsStaminaFull()
	{
		return this.stamina >= this.max_stamina;
	}

	/// <summary>
	/// Floors at 0 but does not cap at max_stamina.
	/// </summary>
	public void SetStamina(int newStamina)
	{
		this.stamina = Mathf.Max(newStamina, 0);
	}

	public void AddStamina(int addStamina)
	{
		this.SetStamina(this.stamina + addStamina);
	}

	/// <summary>
	/// Each key is optional and missing keys leave their field unchanged. Values are unboxed as
	/// long before narrowing, since the decoded Hashtable stores integers as long.
	/// </summary>
	public void RefreshUserExpData(Hashtable data)
	{
		if (data != null)
		{
			if (data.ContainsKey("exp"))
			{
				this.exp = (int)((long)data["exp"]);
			}
			if (data.ContainsKey("level"))
			{
				this.level = (int)((long)data["level"]);
			}
		}
	}

	/// <summary>
	/// Both keys must be present, otherwise nothing changes. The server stamina and timestamp
	/// replace the local ones, and localStamina_ts goes back to -1.
	/// </summary>
	public void RefreshStaminaData(Hashtable data)
	{
		if (data != null && data.ContainsKey("stamina") && data.ContainsKey("stamina_ts"))
		{
			long newStamina = (long)data["stamina"];
			long stamina_ts = (long)data["stamina_ts"];
			this.SetStamina((int)newStamina);
			this.stamina_ts = stamina_ts;
			this.localStamina_ts = -1L;
		}
	}

	/// <summary>
	/// Works on the nested "user" table. If that entry is not a Hashtable, the cast gives null and
	/// both refresh calls return without doing anything.
	/// </summary>
	public void RefreshUserData(Hashtable data)
	{
		if (data != null && data.ContainsKey("user"))
		{
			Hashtable userData = data["user"] as Hashtable;
			this.RefreshUserExpData(userData);
			this.RefreshStaminaData(userData);
		}
	}

	/// <summary>
	/// Returns the num of the first entry with a matching id, or 0 when the player has none.
	/// </summary>
	public int GetItemCount(MasterData_Item.Items itemID)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == (int)itemID);
		if (userItemInfo != null)
		{
			return userItemInfo.num;
		}
		return 0;
	}

	public int GetEventPointCount(int event_id)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == event_id);
		if (userItemInfo != null)
		{
			return userItemInfo.num;
		}
		return 0;
	}

	/// <summary>
	/// Reads the total field rather than num, so it reports the running total instead of the
	/// current balance.
	/// </summary>
	public int GetTotalEventPointCount(int event_id)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == event_id);
		if (userItemInfo != null)
		{
			return userItemInfo.total;
		}
		return 0;
	}

	/// <summary>
	/// A new entry gets num and total both set to the count floored at 0. An existing entry changes
	/// only num, leaving total alone. Returns the stored value, so -5 stores and returns 0.
	/// </summary>
	public int SetEventPointCount(int event_id, int newCount)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == event_id);
		if (userItemInfo == null)
		{
			userItemInfo = new UserItemInfo();
			userItemInfo.id = event_id;
			userItemInfo.num = Mathf.Max(newCount, 0);
			userItemInfo.total = Mathf.Max(newCount, 0);
			this.item.Add(userItemInfo);
		}
		else
		{
			userItemInfo.num = Mathf.Max(newCount, 0);
		}
		return userItemInfo.num;
	}

	/// <summary>
	/// This is the reverse of SetEventPointCount. An existing entry adds the increment to total and
	/// leaves num alone. A new entry takes the increment, floored at 0, for both num and total.
	/// </summary>
	public UserItemInfo SetTotalEventPointCount(int event_id, int increment)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == event_id);
		if (userItemInfo == null)
		{
			userItemInfo = new UserItemInfo();
			userItemInfo.id = event_id;
			userItemInfo.num = Mathf.Max(increment, 0);
			userItemInfo.total = Mathf.Max(increment, 0);
			this.item.Add(userItemInfo);
		}
		else
		{
			userItemInfo.total += increment;
		}
		return userItemInfo;
	}

	/// <summary>
	/// Unlike the event-point setters, a new entry starts with total 0. Returns the stored count
	/// after flooring at 0.
	/// </summary>
	public int SetItemCount(MasterData_Item.Items itemID, int newCount)
	{
		UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == (int)itemID);
		if (userItemInfo == null)
		{
			userItemInfo = new UserItemInfo();
			userItemInfo.id = (int)itemID;
			userItemInfo.num = Mathf.Max(newCount, 0);
			userItemInfo.total = 0;
			this.item.Add(userItemInfo);
		}
		else
		{
			userItemInfo.num = Mathf.Max(newCount, 0);
		}
		return userItemInfo.num;
	}

	public UserStone GetUserStone(int stoneID)
	{
		return this.stone.Find((UserStone x) => x.id == stoneID);
	}

	/// <summary>
	/// Upserts by stone id, and the count is floored at 0 in both branches.
	/// </summary>
	public void SetStoneCount(int stoneID, int count)
	{
		UserStone userStone = this.GetUserStone(stoneID);
		if (userStone != null)
		{
			userStone.num = Mathf.Max(count, 0);
		}
		else
		{
			UserStone newStone = new UserStone();
			newStone.id = stoneID;
			newStone.num = Mathf.Max(count, 0);
			this.stone.Add(newStone);
		}
	}

	public int GetStoneCount(int stoneID)
	{
		UserStone userStone = this.GetUserStone(stoneID);
		if (userStone != null)
		{
			return userStone.num;
		}
		return 0;
	}

	/// <summary>
	/// Reads the count, adds to it and writes it back. SetItemCount floors the result, so 10 held
	/// plus -15 stores 0.
	/// </summary>
	public void AddPaidPurchaseItem(int purchasedCount)
	{
		int itemCount = this.GetItemCount(MasterData_Item.Items.PaidPurchaseItem);
		itemCount += purchasedCount;
		this.SetItemCount(MasterData_Item.Items.PaidPurchaseItem, itemCount);
	}

	/// <summary>
	/// Sums the free and paid balances. An item the player lacks counts as 0.
	/// </summary>
	public int GetTotalPurchaseItemCount()
	{
		return this.GetItemCount(MasterData_Item.Items.FreePurchaseItem) + this.GetItemCount(MasterData_Item.Items.PaidPurchaseItem);
	}

	public int GetInGameCurrency()
	{
		return this.GetItemCount(MasterData_Item.Items.InGameCurrency);
	}

	public int GetCardInventorySize()
	{
		return this.GetItemCount(MasterData_Item.Items.CardInventoryMax);
	}

	public int GetGadgetInventorySize()
	{
		return this.GetItemCount(MasterData_Item.Items.GadgetInventoryMax);
	}

	public int GetFreeGachaPoints()
	{
		return this.GetItemCount(MasterData_Item.Items.HeroPoint);
	}

	/// <summary>
	/// Only the card inventory size is compared, against a fixed 300.
	/// </summary>
	public bool CanExpandInventory()
	{
		return this.GetCardInventorySize() < 300;
	}

	public void SetInventorySize(int newSize)
	{
		this.SetItemCount(MasterData_Item.Items.CardInventoryMax, newSize);
	}

	/// <summary>
	/// Card counts come from this instance, while capacities come from the singleton's UserInfos.
	/// Each full inventory opens its own OK dialog, so when both are full two dialogs open, and
	/// each runs SendDeckSelect when confirmed.
	/// </summary>
	public void CheckInventorySpace()
	{
		if (this.card != null && this.card.Count >= MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize())
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_CARD_MAX_COUNT"), new Action(this.SendDeckSelect));
		}
		if (this.gadget != null && this.gadget.Count >= MonoSingleton<WebModelData>.GetInstance.UserInfos.GetGadgetInventorySize())
		{
			DialogManager.OpenDialog_OK(Localization.Get("ERROR_GADGET_MAX_COUNT"), new Action(this.SendDeckSelect));
		}
	}

	/// <summary>
	/// Looks up the portal controller in the loaded scene and runs the coroutine on it. Nothing
	/// happens when no controller exists.
	/// </summary>
	private void SendDeckSelect()
	{
		MainUI_PortalController mainUI_PortalController = UnityEngine.Object.FindObjectOfType<MainUI_PortalController>();
		if (mainUI_PortalController != null)
		{
			mainUI_PortalController.StartCoroutine(this.SendDeckSelect_IE(mainUI_PortalController));
		}
	}

	/// <summary>
	/// Input stays locked while the coroutine waits one frame at a time for the menu switch to end.
	/// It then opens the character menu and unlocks input.
	/// </summary>
	private IEnumerator SendDeckSelect_IE(MainUI_PortalController portal)
	{
		if (portal != null)
		{
			MonoSingleton<InputLocker>.GetInstance.Lock();
			while (portal.IsSwitchingMenu)
			{
				yield return null;
			}
			portal.Tap_Character();
			MonoSingleton<InputLocker>.GetInstance.Unlock();
		}
	}

	public UserCard GetUserCardForID(int id)
	{
		return this.card.Find((UserCard x) => x.id == id);
	}

	public UserGadget GetUserGadgetForID(int id)
	{
		return this.gadget.Find((UserGadget x) => x.id == id);
	}

	/// <summary>
	/// A card id that is already present is handed to RefreshUserCard, which replaces the entry. A
	/// new card is added to the list and to MainUI_CardEntryContainer, and its master card is
	/// marked as obtained. This and RefreshUserCard call each other only in the branch where the
	/// other would not, so they cannot loop.
	/// </summary>
	public void AddUserCard(UserCard newCard)
	{
		if (this.card.Exists((UserCard x) => x.id == newCard.id))
		{
			this.RefreshUserCard(newCard);
		}
		else
		{
			this.card.Add(newCard);
			MainUI_CardEntryContainer.AddUserCard(newCard);
			newCard.Card.IsObtained = true;
		}
	}

	/// <summary>
	/// Takes the card out of the UI container before removing it from the list. An unknown id does
	/// nothing.
	/// </summary>
	public void RemoveUserCard(int userCardID)
	{
		UserCard userCard = this.card.Find((UserCard x) => x.id == userCardID);
		if (userCard != null)
		{
			MainUI_CardEntryContainer.RemoveUserCard(userCard);
			this.card.Remove(userCard);
		}
	}

	/// <summary>
	/// Replaces the entry in place, so its position in the list is kept. The old object is removed
	/// from the UI container before the new one is added, which stops both from being listed.
	/// </summary>
	public void RefreshUserCard(UserCard newCard)
	{
		int index = this.card.FindIndex((UserCard x) => x.id == newCard.id);
		if (index < 0)
		{
			this.AddUserCard(newCard);
		}
		else
		{
			MainUI_CardEntryContainer.RemoveUserCard(this.card[index]);
			this.card[index] = newCard;
			MainUI_CardEntryContainer.AddUserCard(newCard);
			newCard.Card.IsObtained = true;
		}
	}

	/// <summary>
	/// Mirrors AddUserCard for gadgets and MainUI_GadgetEntryContainer.
	/// </summary>
	public void AddUserGadget(UserGadget newGadget)
	{
		if (this.gadget.Exists((UserGadget x) => x.id == newGadget.id))
		{
			this.RefreshUserGadget(newGadget);
		}
		else
		{
			this.gadget.Add(newGadget);
			MainUI_GadgetEntryContainer.AddUserGadget(newGadget);
			newGadget.Gadget.IsObtained = true;
		}
	}

	public void RemoveUserGadget(int userGadgetID)
	{
		UserGadget userGadget = this.gadget.Find((UserGadget x) => x.id == userGadgetID);
		if (userGadget != null)
		{
			MainUI_GadgetEntryContainer.RemoveUserGadget(userGadget);
			this.gadget.Remove(userGadget);
		}
	}

	/// <summary>
	/// Same in-place replacement as RefreshUserCard, applied to gadgets and their UI container.
	/// </summary>
	public void RefreshUserGadget(UserGadget newGadget)
	{
		int index = this.gadget.FindIndex((UserGadget x) => x.id == newGadget.id);
		if (index < 0)
		{
			this.AddUserGadget(newGadget);
		}
		else
		{
			MainUI_GadgetEntryContainer.RemoveUserGadget(this.gadget[index]);
			this.gadget[index] = newGadget;
			MainUI_GadgetEntryContainer.AddUserGadget(newGadget);
			newGadget.Gadget.IsObtained = true;
		}
	}

	/// <summary>
	/// An upsert by character id. Characters have no UI container to keep in sync.
	/// </summary>
	public void RefreshUserCharacter(UserCharacter newCharacter)
	{
		int index = this.character.FindIndex((UserCharacter x) => x.id == newCharacter.id);
		if (index < 0)
		{
			this.AddUserCharacter(newCharacter);
		}
		else
		{
			this.character[index] = newCharacter;
		}
	}

	public void AddUserCharacter(UserCharacter newCharacter)
	{
		if (this.character.Exists((UserCharacter x) => x.id == newCharacter.id))
		{
			this.RefreshUserCharacter(newCharacter);
		}
		else
		{
			this.character.Add(newCharacter);
		}
	}

	public UserCharacter GetUserCharacterForCharacterID(int CharacterID)
	{
		return this.character.Find((UserCharacter x) => x.character_id == CharacterID);
	}

	/// <summary>
	/// Returns 1 when the card is null or the player does not own that card's character.
	/// </summary>
	public int GetUserCharacterLevelForCard(MasterData_Card card)
	{
		if (card != null)
		{
			UserCharacter userCharacterForCharacterID = this.GetUserCharacterForCharacterID(card.character_id);
			if (userCharacterForCharacterID != null)
			{
				return userCharacterForCharacterID.level;
			}
		}
		return 1;
	}

	/// <summary>
	/// Counts cards that have both IsLuckMax set and luck of at least 99. An empty list gives 0.
	/// </summary>
	public int GetUserLuckMaxCardNum()
	{
		if (this.card.Count > 0)
		{
			int luckMaxCount = 0;
			foreach (UserCard userCard in this.card)
			{
				if (userCard.IsLuckMax && userCard.luck >= 99)
				{
					luckMaxCount++;
				}
			}
			return luckMaxCount;
		}
		return 0;
	}

	public UserQuestModel GetUserQuestFromQuestID(int questID)
	{
		return this.quest.Find((UserQuestModel x) => x.quest_id == questID);
	}

	/// <summary>
	/// On a first clear the new record starts at total 1 and win 1 or 0. After that each call adds
	/// 1 to total and adds 1 to wins only when win is true.
	/// </summary>
	public void AddQuestCompletedCount(int questID, bool win)
	{
		UserQuestModel userQuestFromQuestID = this.GetUserQuestFromQuestID(questID);
		if (userQuestFromQuestID == null)
		{
			userQuestFromQuestID = new UserQuestModel();
			userQuestFromQuestID.quest_id = questID;
			userQuestFromQuestID.total_cnt = 1;
			userQuestFromQuestID.win_cnt = ((!win) ? 0 : 1);
			this.quest.Add(userQuestFromQuestID);
		}
		else
		{
			userQuestFromQuestID.total_cnt++;
			userQuestFromQuestID.win_cnt += ((!win) ? 0 : 1);
		}
	}

	/// <summary>
	/// Sums total_cnt over all quest records. An empty list gives 0.
	/// </summary>
	public int GetTotalQuestCount()
	{
		if (this.quest.Count > 0)
		{
			int total = 0;
			foreach (UserQuestModel userQuestModel in this.quest)
			{
				total += userQuestModel.total_cnt;
			}
			return total;
		}
		return 0;
	}

	/// <summary>
	/// Sums win_cnt the same way.
	/// </summary>
	public int GetTotalQuestClearCount()
	{
		if (this.quest.Count > 0)
		{
			int total = 0;
			foreach (UserQuestModel userQuestModel in this.quest)
			{
				total += userQuestModel.win_cnt;
			}
			return total;
		}
		return 0;
	}

	/// <summary>
	/// Pads the list with 0 up to three entries before writing slots 0 to 2. Any entries past the
	/// third are left as they are.
	/// </summary>
	public void UpdateTitle(int id1, int id2, int id3)
	{
		while (this.title.Count < 3)
		{
			this.title.Add(0);
		}
		this.title[0] = id1;
		this.title[1] = id2;
		this.title[2] = id3;
	}

	/// <summary>
	/// Applies the same padding on read, so reading can grow the list.
	/// </summary>
	public void GetTitleIds(out int id1, out int id2, out int id3)
	{
		while (this.title.Count < 3)
		{
			this.title.Add(0);
		}
		id1 = this.title[0];
		id2 = this.title[1];
		id3 = this.title[2];
	}

	/// <summary>
	/// Skips ids already held, so the list holds no duplicates even when several merges repeat the
	/// same id.
	/// </summary>
	public void AddAchievement(int id)
	{
		if (!this.achievement.Contains(id))
		{
			this.achievement.Add(id);
		}
	}

	/// <summary>
	/// Splits lessons by master lesson_type. Type 0 goes here, and any other type goes to
	/// GetRareLessons, so each lesson appears in exactly one of the two.
	/// </summary>
	public UserLesson[] GetFreeLessons()
	{
		return this.lesson.FindAll((UserLesson x) => x.MasterLesson.lesson_type == 0).ToArray();
	}

	public UserLesson[] GetRareLessons()
	{
		return this.lesson.FindAll((UserLesson x) => x.MasterLesson.lesson_type != 0).ToArray();
	}

	public int GetFinishLessonNum()
	{
		int finishedCount = 0;
		foreach (UserLesson userLesson in this.lesson)
		{
			if (userLesson.IsFinishLesson())
			{
				finishedCount++;
			}
		}
		return finishedCount;
	}

	public UserTicket[] GetUnUsedTickets()
	{
		return this.ticket.FindAll((UserTicket x) => x.AbleToUseTicket()).ToArray();
	}

	/// <summary>
	/// Capacity is the player's TicketLessonSlot item count. When the list is full the ticket is
	/// dropped without notice.
	/// </summary>
	public void AddUserTicket(UserTicket ticket)
	{
		if (this.ticket.Count >= this.GetItemCount(MasterData_Item.Items.TicketLessonSlot))
		{
			return;
		}
		this.ticket.Add(ticket);
	}

	/// <summary>
	/// Returns null when the key is missing. Otherwise it returns every decoded id, including ones
	/// the player already had, and adds them to the singleton's list.
	/// </summary>
	public List<int> MergeAchievementsFromHashtable(Hashtable data)
	{
		List<int> result = null;
		if (data != null && data.ContainsKey("achievement"))
		{
			ArrayList arrayList = data["achievement"] as ArrayList;
			result = new List<int>();
			for (int i = 0; i < arrayList.Count; i++)
			{
				int achievementID = (int)((long)arrayList[i]);
				MonoSingleton<WebModelData>.GetInstance.UserInfos.AddAchievement(achievementID);
				result.Add(achievementID);
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces the singleton's present container as a whole instead of merging into it. Returns
	/// null when the key is absent.
	/// </summary>
	public UserPresentContainer ReplacePresentsFromHashtable(Hashtable data)
	{
		UserPresentContainer userPresentContainer = null;
		if (data != null && data.ContainsKey("present"))
		{
			Hashtable presentData = data["present"] as Hashtable;
			userPresentContainer = new UserPresentContainer();
			userPresentContainer.LoadData(presentData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.present = userPresentContainer;
		}
		return userPresentContainer;
	}

	/// <summary>
	/// The returned list includes every decoded ticket, even ones AddUserTicket dropped because the
	/// slots were full.
	/// </summary>
	public List<UserTicket> MergeTicketsFromHashtable(Hashtable data)
	{
		List<UserTicket> result = null;
		if (data != null && data.ContainsKey("ticket"))
		{
			ArrayList arrayList = data["ticket"] as ArrayList;
			if (arrayList != null)
			{
				result = new List<UserTicket>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					UserTicket userTicket = new UserTicket();
					Hashtable ticketData = arrayList[i] as Hashtable;
					userTicket.LoadData(ticketData);
					MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserTicket(userTicket);
					result.Add(userTicket);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The server's num replaces the held stone count rather than adding to it.
	/// </summary>
	public List<UserStone> MergeStonesFromHashtable(Hashtable data)
	{
		List<UserStone> result = null;
		if (data != null && data.ContainsKey("stone"))
		{
			ArrayList arrayList = data["stone"] as ArrayList;
			if (arrayList != null)
			{
				result = new List<UserStone>();
				for (int i = 0; i < arrayList.Count; i++)
				{
					UserStone userStone = new UserStone();
					Hashtable stoneData = arrayList[i] as Hashtable;
					userStone.LoadData(stoneData);
					MonoSingleton<WebModelData>.GetInstance.UserInfos.SetStoneCount(userStone.id, userStone.num);
					result.Add(userStone);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The list is cleared first, so missing data leaves the player with no lessons.
	/// </summary>
	public void ReplaceLessonsFromHashtable(Hashtable data)
	{
		this.lesson.Clear();
		if (data != null && data.ContainsKey("lesson"))
		{
			ArrayList arrayList = data["lesson"] as ArrayList;
			if (arrayList != null)
			{
				for (int i = 0; i < arrayList.Count; i++)
				{
					UserLesson userLesson = new UserLesson();
					Hashtable lessonData = arrayList[i] as Hashtable;
					userLesson.LoadData(lessonData);
					this.lesson.Add(userLesson);
				}
			}
		}
	}

	/// <summary>
	/// Clears both lists only when the section is present. Cleared records are rebuilt directly.
	/// In-progress counts are rebuilt through UpdateChallenge on the singleton's UserInfos, one
	/// challenge_id and count pair per entry.
	/// </summary>
	public void ReplaceChallengesFromHashtable(Hashtable data)
	{
		if (data != null && data.ContainsKey("challenge_list"))
		{
			this.challenge_list.cleared.Clear();
			this.challenge_list.doing.Clear();
			Hashtable hashtable = data["challenge_list"] as Hashtable;
			if (hashtable.ContainsKey("cleared"))
			{
				ArrayList arrayList = hashtable["cleared"] as ArrayList;
				for (int i = 0; i < arrayList.Count; i++)
				{
					Hashtable clearedData = arrayList[i] as Hashtable;
					UserChallengeCleared userChallengeCleared = new UserChallengeCleared();
					userChallengeCleared.LoadData(clearedData);
					this.challenge_list.cleared.Add(userChallengeCleared);
				}
			}
			if (hashtable.ContainsKey("doing"))
			{
				ArrayList doingList = hashtable["doing"] as ArrayList;
				for (int j = 0; j < doingList.Count; j++)
				{
					Hashtable doingData = doingList[j] as Hashtable;
					int challengeID = (int)((long)doingData["challenge_id"]);
					int newCount = (int)((long)doingData["count"]);
					MonoSingleton<WebModelData>.GetInstance.UserInfos.UpdateChallenge(challengeID, newCount);
				}
			}
		}
	}

	/// <summary>
	/// The list is cleared first, so a response without "friend" empties it.
	/// </summary>
	public void ReplaceFriendsFromHashtable(Hashtable data)
	{
		this.friend.Clear();
		if (data != null && data.ContainsKey("friend"))
		{
			ArrayList arrayList = data["friend"] as ArrayList;
			for (int i = 0; i < arrayList.Count; i++)
			{
				UserFriendModel userFriendModel = new UserFriendModel();
				Hashtable friendData = arrayList[i] as Hashtable;
				userFriendModel.LoadData(friendData);
				this.friend.Add(userFriendModel);
			}
		}
	}

	/// <summary>
	/// Each decoded entry sets the held count to the server value through SetItemCount. Returns an
	/// empty list, not null, when there is no section.
	/// </summary>
	public List<UserItemInfo> MergeItemsFromHashtable(Hashtable data)
	{
		List<UserItemInfo> list = new List<UserItemInfo>();
		if (data != null && data.ContainsKey("item"))
		{
			ArrayList arrayList = data["item"] as ArrayList;
			for (int i = 0; i < arrayList.Count; i++)
			{
				UserItemInfo userItemInfo = new UserItemInfo();
				Hashtable itemData = arrayList[i] as Hashtable;
				userItemInfo.LoadData(itemData);
				MonoSingleton<WebModelData>.GetInstance.UserInfos.SetItemCount(userItemInfo.ItemID, userItemInfo.num);
				list.Add(userItemInfo);
			}
		}
		return list;
	}

	public List<UserGadget> AddNewGadgetsFromHashtable(Hashtable data)
	{
		List<UserGadget> list = new List<UserGadget>();
		if (data != null && data.ContainsKey("gadget"))
		{
			ArrayList arrayList = data["gadget"] as ArrayList;
			for (int i = 0; i < arrayList.Count; i++)
			{
				UserGadget userGadget = new UserGadget();
				Hashtable gadgetData = arrayList[i] as Hashtable;
				userGadget.LoadData(gadgetData);
				MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserGadget(userGadget);
				list.Add(userGadget);
			}
		}
		return list;
	}

	/// <summary>
	/// Also merges the "character" section. The returned list holds only the cards, not the
	/// characters.
	/// </summary>
	public List<UserCard> AddNewCardsFromHashtable(Hashtable data)
	{
		List<UserCard> list = new List<UserCard>();
		if (data != null && data.ContainsKey("card"))
		{
			ArrayList arrayList = data["card"] as ArrayList;
			for (int i = 0; i < arrayList.Count; i++)
			{
				UserCard userCard = new UserCard();
				Hashtable cardData = arrayList[i] as Hashtable;
				userCard.LoadData(cardData);
				MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserCard(userCard);
				list.Add(userCard);
			}
		}
		if (data != null && data.ContainsKey("character"))
		{
			ArrayList characterList = data["character"] as ArrayList;
			for (int j = 0; j < characterList.Count; j++)
			{
				UserCharacter userCharacter = new UserCharacter();
				Hashtable characterData = characterList[j] as Hashtable;
				userCharacter.LoadData(characterData);
				MonoSingleton<WebModelData>.GetInstance.UserInfos.AddUserCharacter(userCharacter);
			}
		}
		return list;
	}

	/// <summary>
	/// The reward section is applied in this order: items, stones, tickets, achievements, cards and
	/// gadgets. Items go before tickets, so a TicketLessonSlot change in the same reward already
	/// counts when tickets check capacity. After that, the outer data refreshes exp, level and
	/// stamina from "user", and achievements are merged again, with duplicates skipped.
	/// </summary>
	private void MergeData(Hashtable data, Hashtable rewardData)
	{
		if (rewardData != null)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeItemsFromHashtable(rewardData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeStonesFromHashtable(rewardData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeTicketsFromHashtable(rewardData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeAchievementsFromHashtable(rewardData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(rewardData);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(rewardData);
		}
		if (data != null)
		{
			MonoSingleton<WebModelData>.GetInstance.UserInfos.RefreshUserData(data);
			MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeAchievementsFromHashtable(data);
		}
	}

	/// <summary>
	/// Reads the reward from "reward". MergePresentData does the same with "result".
	/// </summary>
	public void MergeRewardData(Hashtable data)
	{
		if (data != null && data.ContainsKey("reward"))
		{
			Hashtable rewardData = data["reward"] as Hashtable;
			this.MergeData(data, rewardData);
		}
	}

	public void MergePresentData(Hashtable data)
	{
		if (data != null && data.ContainsKey("result"))
		{
			Hashtable rewardData = data["result"] as Hashtable;
			this.MergeData(data, rewardData);
		}
	}

	/// <summary>
	/// Updates the in-progress count for the challenge, or adds a new in-progress record when none
	/// exists.
	/// </summary>
	public void UpdateChallenge(int challengeID, int newCount)
	{
		UserChallengeInfo doingChallengeForID = this.GetDoingChallengeForID(challengeID);
		if (doingChallengeForID != null)
		{
			doingChallengeForID.count = newCount;
		}
		else
		{
			UserChallengeInfo userChallengeInfo = new UserChallengeInfo();
			userChallengeInfo.challenge_id = challengeID;
			userChallengeInfo.count = newCount;
			this.challenge_list.doing.Add(userChallengeInfo);
		}
	}

	public UserChallengeInfo GetDoingChallengeForID(int challengeID)
	{
		return this.challenge_list.doing.Find((UserChallengeInfo x) => x.challenge_id == challengeID);
	}

	/// <summary>
	/// Moves a challenge out of the in-progress list and into cleared. Cleared stays unique by
	/// challenge_id, and a null argument is ignored.
	/// </summary>
	public void SetChallengeCleared(UserChallengeCleared challengeInfo)
	{
		if (challengeInfo != null)
		{
			UserChallengeInfo doingChallengeForID = this.GetDoingChallengeForID(challengeInfo.challenge_id);
			if (doingChallengeForID != null)
			{
				this.challenge_list.doing.Remove(doingChallengeForID);
			}
			if (!this.challenge_list.cleared.Exists((UserChallengeCleared x) => x.challenge_id == challengeInfo.challenge_id))
			{
				this.challenge_list.cleared.Add(challengeInfo);
			}
		}
	}

	public List<UserFriendModel> GetFriendUserList(UserFriendModel.UserState state)
	{
		return this.friend.FindAll((UserFriendModel x) => x.GetUserState == state);
	}

	public int GetFriendUserListCount(UserFriendModel.UserState state)
	{
		return this.friend.FindAll((UserFriendModel x) => x.GetUserState == state).Count;
	}

	/// <summary>
	/// Does nothing when the view id is not in the list. Otherwise it applies follow or unfollow to
	/// every matching entry, mirrors the change onto the matching entry in CurrentSupports, and
	/// finally removes any friends whose state has become None.
	/// </summary>
	public void UpdateFriendUserList(string userViewID, bool follow)
	{
		if (this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID))
		{
			for (int i = 0; i < this.friend.Count; i++)
			{
				if (this.friend[i].user.view_id == userViewID)
				{
					if (follow)
					{
						this.friend[i].Follow();
					}
					else
					{
						this.friend[i].UnFollow();
					}
					if (MonoSingleton<WebModelData>.GetInstance.CurrentSupports != null)
					{
						UserFriendModel userFriendModel = MonoSingleton<WebModelData>.GetInstance.CurrentSupports.Find((UserFriendModel x) => x != null && x.user != null && x.user.view_id == userViewID);
						if (userFriendModel != null)
						{
							if (follow)
							{
								userFriendModel.Follow();
							}
							else
							{
								userFriendModel.UnFollow();
							}
						}
					}
				}
			}
			this.friend.RemoveAll((UserFriendModel x) => x.GetUserState == UserFriendModel.UserState.None);
		}
	}

	public bool IsExistFriend(string userViewID)
	{
		return this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID);
	}

	public bool IsFollowing(string userViewID)
	{
		return this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID && (x.GetUserState == UserFriendModel.UserState.Follow || x.GetUserState == UserFriendModel.UserState.FollowEachOther));
	}

	/// <summary>
	/// Returns 0 when the user is not in the list, 1 for Follow, 2 for Follower, and 3 for any
	/// other state.
	/// </summary>
	public int FollowingState(string userViewID)
	{
		if (!this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID))
		{
			return 0;
		}
		if (this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID && x.GetUserState == UserFriendModel.UserState.Follow))
		{
			return 1;
		}
		if (this.friend.Exists((UserFriendModel x) => x.user.view_id == userViewID && x.GetUserState == UserFriendModel.UserState.Follower))
		{
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// Marks the user as followed before adding. It does not check for an existing entry with the
	/// same view id.
	/// </summary>
	public void AddFollowList(UserFriendModel user)
	{
		user.Follow();
		this.friend.Add(user);
	}

	/// <summary>
	/// Looks only at master challenges with type_id 9. max_friend becomes their largest count.
	/// now_friend is set from an in-progress count, or raised to the challenge's count when it is
	/// cleared or completed. For example, with counts 5 (cleared) and 10 (in progress at 7), the
	/// result is max 10 and now 7.
	/// </summary>
	public void GetFirstFriendInfo(out long now_friend, out long max_friend)
	{
		List<MasterData_Challenge> challenges = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges;
		List<MasterData_Challenge> list = challenges.FindAll((MasterData_Challenge x) => x.type_id == 9);
		max_friend = 0L;
		now_friend = 0L;
		for (int i = 0; i < list.Count; i++)
		{
			if (max_friend < list[i].count)
			{
				max_friend = (long)((int)list[i].count);
			}
			UserChallengeInfo doingChallengeForID = this.GetDoingChallengeForID(list[i].challenge_id);
			if (doingChallengeForID != null)
			{
				now_friend = doingChallengeForID.count;
			}
			else if ((list[i].IsCleared || list[i].IsCompleted) && now_friend < list[i].count)
			{
				now_friend = (long)((int)list[i].count);
			}
		}
	}

	/// <summary>
	/// Null info gives false. Items and stones are refused when their master row is missing. A
	/// limit of 0 means unlimited, otherwise held plus incoming must fit: an item with max 99, held
	/// 95 and 5 incoming gives 100, so the result is false. Tickets must fit within
	/// TicketLessonSlot. Cards, gadgets and any other type are always accepted.
	/// </summary>
	public bool CanGetItems(IRewardInfo info)
	{
		if (info == null)
		{
			return false;
		}
		ApiConstants.ObjectTypes objectType = info.ObjectType;
		switch (objectType)
		{
		case ApiConstants.ObjectTypes.Item:
		{
			MasterData_Item itemForItemID = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID(info.object_id);
			if (itemForItemID == null)
			{
				return false;
			}
			UserItemInfo userItemInfo = this.item.Find((UserItemInfo x) => x.id == info.object_id);
			int heldCount = 0;
			if (userItemInfo != null)
			{
				heldCount = userItemInfo.num;
			}
			return itemForItemID.max_count == 0L || info.num + heldCount <= itemForItemID.max_count;
		}
		case ApiConstants.ObjectTypes.Card:
		case ApiConstants.ObjectTypes.Gadget:
			return true;
		case ApiConstants.ObjectTypes.Stone:
		{
			MasterData_Stone stoneForStoneID = MonoSingleton<WebModelData>.GetInstance.MasterData.Stones.GetStoneForStoneID(info.object_id);
			if (stoneForStoneID == null)
			{
				return false;
			}
			UserStone userStone = this.stone.Find((UserStone x) => x.id == info.object_id);
			int heldCount = 0;
			if (userStone != null)
			{
				heldCount = userStone.num;
			}
			return stoneForStoneID.limit_num == 0L || info.num + heldCount <= stoneForStoneID.limit_num;
		}
		case ApiConstants.ObjectTypes.Ticket:
			return info.num + this.ticket.Count <= this.GetItemCount(MasterData_Item.Items.TicketLessonSlot);
		default:
			return true;
		}
	}

	/// <summary>
	/// News is cleared before loading, so a missing or non-table section leaves it empty.
	/// </summary>
	public void ReplaceNewsData(Hashtable data)
	{
		this.news.Clear();
		if (data != null && data.ContainsKey("news"))
		{
			Hashtable newsData = data["news"] as Hashtable;
			if (newsData != null)
			{
				this.news.LoadData(newsData);
			}
		}
	}

	/// <summary>
	/// Acts only when the support deck has at least two characters. The main id comes from slot 0
	/// when it has a main card. The sub id comes from slot 1, or is set to 0 when that slot has no
	/// main card.
	/// </summary>
	public void SetDeckCharacterID()
	{
		if (this.SupportDeck.DeckCharacters.Count > 1)
		{
			if (this.SupportDeck.DeckCharacters[0] != null && this.SupportDeck.DeckCharacters[0].MainCard != null)
			{
				MonoSingleton<SmartBeatManager>.GetInstance.SetMainCharacterID(MonoSingleton<WebModelData>.GetInstance.UserInfos.SupportDeck.DeckCharacters[0].MainCard.model_id);
			}
			if (this.SupportDeck.DeckCharacters[1] != null && this.SupportDeck.DeckCharacters[1].MainCard != null)
			{
				MonoSingleton<SmartBeatManager>.GetInstance.SetSubCharacterID(MonoSingleton<WebModelData>.GetInstance.UserInfos.SupportDeck.DeckCharacters[1].MainCard.model_id);
			}
			else
			{
				MonoSingleton<SmartBeatManager>.GetInstance.SetSubCharacterID(0);
			}
		}
	}

	/// <summary>
	/// The level row last read by UserLevel, kept until the level changes.
	/// </summary>
	private MasterData_UserLevel _cachedUserLevel;
}
