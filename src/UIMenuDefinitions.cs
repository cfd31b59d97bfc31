/*
 * Maps each menu identifier to the name of the Unity scene that holds that menu, and the menu
 * manager looks up that name when it must load a menu that is not yet registered. The enum
 * supplies the keys, and a menu with no dictionary entry has no scene to load.
 */
using System.Collections.Generic;

public static class UIMenuDefinitions
{
	/// <summary>
	/// Read by UIMenuManager.GetSceneNameFromMenu, where a missing key yields an empty name and
	/// LoadUIMenu_IE then adds no scene. Two pairs of keys resolve to one scene name:
	/// Multi_RoomCodeInput with Multi_QuestCategory, and SellRarityConfirm with Sell.
	/// </summary>
	public static readonly Dictionary<Menu, string> SceneForMenus = new Dictionary<Menu, string>
	{
		{Menu.Home, "MainUI_HomeScene"},
		{Menu.QuestCategory, "MainUI_QuestCategoryScene"},
		{Menu.AreaSelection, "MainUI_AreaSelectionScene"},
		{Menu.QuestSelection, "MainUI_QuestSelectionScene"},
		{Menu.QuestConfirmation, "MainUI_QuestConfirmationScene"},
		{Menu.SupportSelection, "MainUI_SupportSelection"},
		{Menu.Matchmaking, "MainUI_MatchmakingScene"},
		{Menu.ChapterSelection, "MainUI_ChapterSelectionScene"},
		{Menu.DeckSelection, "MainUI_DeckSelectionScene"},
		{Menu.DeckEdition, "MainUI_DeckEditionScene"},
		{Menu.Multi_DeckSelection, "MainUI_Multi_DeckSelectionScene"},
		{Menu.Multi_QuestCategory, "MainUI_Multi_QuestCategoryScene"},
		{Menu.Multi_RoomCodeInput, "MainUI_Multi_QuestCategoryScene"},
		{Menu.ADVSelection, "MainUI_ADVSelectionScene"},
		{Menu.StoneEvolution, "MainUI_StoneEvolutionScene"},
		{Menu.CombineEvolAnimation, "MainUI_CombineEvolAnimationScene"},
		{Menu.CardMenu, "MainUI_CardMenuScene"},
		{Menu.Inventory, "MainUI_InventoryScene"},
		{Menu.SortCard, "MainUI_SortCardScene"},
		{Menu.Sell, "MainUI_SellScene"},
		{Menu.SellRarityConfirm, "MainUI_SellScene"},
		{Menu.Deck_ObjectSelection, "MainUI_Deck_ObjectSelectionScene"},
		{Menu.Combine_BaseSelection, "MainUI_Combine_BaseSelectionScene"},
		{Menu.Combine_Combine, "MainUI_CombineScene"},
		{Menu.Combine_MaterialSelection, "MainUI_Combine_MaterialSelectionScene"},
		{Menu.Evolution_BaseSelection, "MainUI_Evolution_BaseSelectionScene"},
		{Menu.Evolution, "MainUI_EvolutionScene"},
		{Menu.CharacterStatus, "MainUI_CharacterStatusScene"},
		{Menu.CardCollection, "MainUI_CardCollectionScene"},
		{Menu.SortGadget, "MainUI_SortGadgetScene"},
		{Menu.Gasha, "MainUI_GashaScene"},
		{Menu.GashaResult, "MainUI_GashaResultScene"},
		{Menu.Shop, "MainUI_ShopScene"},
		{Menu.PurchaseUnit, "MainUI_PurchaseUnitScene"},
		{Menu.PurchaseQuest, "MainUI_PurchaseQuestScene"},
		{Menu.CardBoxExtension, "MainUI_CardBoxExtensionScene"},
		{Menu.GadgetBoxExtension, "MainUI_GadgetBoxExtensionScene"},
		{Menu.ExchangePoint, "MainUI_ExchangePointScene"},
		{Menu.Friend, "MainUI_FriendScene"},
		{Menu.FriendList, "MainUI_FriendListScene"},
		{Menu.Menu, "MainUI_MenuScene"},
		{Menu.Migration, "MainUI_MigrationScene"},
		{Menu.Collections, "MainUI_CollectionsScene"},
		{Menu.UserStatus, "MainUI_UserStatusScene"},
		{Menu.UserNameChange, "MainUI_UserNameChangeScene"},
		{Menu.Terms, "MainUI_TermsScene"},
		{Menu.Present, "MainUI_PresentScene"},
		{Menu.Challenge, "MainUI_ChallengeScene"},
		{Menu.SubGame_SlotSelection, "MainUI_SubGame_SlotSelectionScene"},
		{Menu.SubGame_SlotDetail, "MainUI_SubGame_SlotDetailScene"},
		{Menu.SubGame_Result, "MainUI_SubGame_ResultScene"},
		{Menu.EventTopScene, "EventTopScene"},
		{Menu.EventType01_Exchange, "EventType01_ExchangeScene"},
		{Menu.EventType01_Reward, "EventType01_RewardScene"}
	};

	/// <summary>
	/// Every member has an explicit value, with gaps between groups, so a new member can take an
	/// unused number without shifting the others.
	/// </summary>
	public enum Menu
	{
		/// <summary>
		/// InitLoadedMenus skips any menu whose type is Undefined, so such a menu is never put into
		/// loadedMenus and cannot be opened by type.
		/// </summary>
		Undefined = -1,
		/// <summary>
		/// Update treats Home specially in MainScene: the back button returns any other lone menu
		/// to Home, and on Home it offers the exit dialog.
		/// </summary>
		Home = 50,
		QuestCategory = 51,
		AreaSelection = 52,
		QuestSelection = 53,
		QuestConfirmation = 54,
		SupportSelection = 55,
		Matchmaking = 56,
		ChapterSelection = 60,
		DeckSelection = 61,
		DeckEdition = 62,
		Multi_DeckSelection = 63,
		Multi_QuestCategory = 64,
		Multi_RoomCodeInput = 65,
		ADVSelection = 70,
		StoneEvolution = 71,
		CombineEvolAnimation = 72,
		CardMenu = 100,
		Inventory = 110,
		SortCard = 111,
		Sell = 112,
		SellRarityConfirm = 113,
		Deck_ObjectSelection = 114,
		Combine_BaseSelection = 120,
		Combine_Combine = 121,
		Combine_MaterialSelection = 122,
		Evolution_BaseSelection = 130,
		Evolution = 131,
		CharacterStatus = 132,
		CardCollection = 133,
		SortGadget = 140,
		Gasha = 150,
		GashaResult = 151,
		Shop = 200,
		PurchaseUnit = 203,
		PurchaseQuest = 204,
		CardBoxExtension = 205,
		/// <summary>
		/// Option has no entry in SceneForMenus, so opening it by type only works if some other
		/// loaded scene already registered a menu of this type.
		/// </summary>
		Option = 206,
		GadgetBoxExtension = 207,
		ExchangePoint = 208,
		Friend = 250,
		FriendList = 251,
		/// <summary>
		/// This member shares the enum's name, so callers write UIMenuDefinitions.Menu.Menu to
		/// reach it.
		/// </summary>
		Menu = 300,
		Migration = 301,
		Collections = 302,
		UserStatus = 303,
		UserNameChange = 304,
		Terms = 305,
		Present = 330,
		Challenge = 340,
		SubGame_SlotSelection = 350,
		SubGame_SlotDetail = 351,
		SubGame_Result = 352,
		/// <summary>
		/// This value and the two after it have no scene entry, so loading them by type adds no
		/// scene.
		/// </summary>
		SubGame_CharacterSelection = 353,
		SubGame_TimeSelection = 354,
		SubGame_ItemSelection = 355,
		/// <summary>
		/// Opened by UIMenuManager.OpenEventTop after every menu is closed.
		/// </summary>
		EventTopScene = 400,
		EventType01_Exchange = 401,
		EventType01_Reward = 402
	}
}
