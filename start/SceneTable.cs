using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Menu = UIMenuDefinitions.Menu;

/// <summary>
/// The scene and prefab table: for each scene the game loads by name, the root objects and components it holds
/// (what the editor's scene files hold). Null component fields are filled by the engine stand-in's scene wiring.
/// </summary>
public static class SceneTable
{
    public static void Fill()
    {
        Host.Scenes["TopScene"] = () => Root("LoginSceneController", typeof(LoginSceneController));
        Host.Scenes["BaseScene"] = () => LoginBonusDialog(Root("BaseContainer", typeof(BaseContainer)).With(typeof(DialogManager), typeof(ScreenManager), typeof(WorldManager),
            typeof(TimeManager), typeof(SoundManager), typeof(InputManager), typeof(TutorialManager), typeof(TutorialUIController), typeof(UIMenuManager), typeof(InputTouchEffect), typeof(AssetBundleDownloader), typeof(CommonRessourceHolder), typeof(Camera),
            typeof(DebugMenu), typeof(GeneralInfosWatcher), typeof(EventWatcher)));
        Host.Scenes["LoadingScene"] = () => Root("LoadingSceneController", typeof(LoadingSceneController));
        Host.Scenes["AssetBundleScene"] = () => Root("AssetBundleSceneController", typeof(AssetBundleSceneController));
        // The reset keeps its own object, as the editor scene lists it in NotResetList.
        Host.Scenes["ResetScene"] = () => { GameObject root = Root("ResetSceneController", typeof(ResetSceneController)); root.GetComponent<ResetSceneController>().NotResetList = new System.Collections.Generic.List<GameObject> { root }; };
        Host.Scenes["MaintenanceScene"] = () => Root("MaintenanceScene");
        Host.Scenes["BattleUIDebugScene"] = () => Root("BattleUIDebugScene"); // loaded beside BattleScene in debug builds (--debug)
        Host.Scenes["MainScene"] = () => MainScene();
        Host.Scenes["BaseScene"] += DetailDialogs;
        Host.Scenes["BaseScene"] += () => UnityEngine.Object.DontDestroyOnLoad(Root("NetworkManager", typeof(PhotonView), typeof(RPCMessagingQueueController), typeof(NetworkManager)).ViewID(1)); // kept as BaseContainer is
        // The fade overlay plays on while a dialog freezes the game: its animator runs on unscaled time, as set in the editor scene.
        Host.Scenes["BaseScene"] += ScreenFade;
        MenuScenes();
        TutorialButtons();
        // Battle: the managers and UI, the stage maps (enemy spawn points; 101000103 holds the boss), the victory stage.
        Host.Scenes["BattleScene"] = () => BattleScene();
        foreach (string map in new[] { "101000101", "101000102", "101000103", "101000201", "101000202", "101000301", "101000401" })
            Host.Scenes[map] = () => Stage(map == "101000103" ? 3 : map == "101000102" ? 2 : 1, map == "101000101" ? 2 : 1);
        Host.Scenes["101000401"] += () => Root("ObjectiveItem", typeof(ItemEffect_ObjectiveItem)).transform.position = new Vector3(-4f, 0f, 3f); // a second relic off the road
        Host.Scenes["9001"] = () => Root("VictoryStage", typeof(SpawnPoint_Victory));
        foreach (string model in new[] { "1001002", "3001002", "6001003" })
            Host.Prefabs[model + "_VictoryModel"] = root => root.AddComponent<ModelInfos>();
        GachaPrefabs();
        foreach (string gacha in new[] { "GachaAnimation", "GachaMiddleAnimation", "GachaGadgetAnimation" })
            Host.Prefabs["UIAnimations/Gacha/" + gacha + "/" + gacha + "Prefab"] = root => root.AddComponent<Animator>();
        Host.Scenes["BattleResultScene"] = () => BattleResultScene();
        Host.Prefabs["Result/Event001001_QuestResult"] = root => root.AddComponent<EventPointController>();
        Host.Scenes["RefreshAPIScene"] = () => Root("RefreshAPIScene", typeof(RefreshAPISceneController));
        SceneManager.sceneLoaded -= ButtonSounds;
        SceneManager.sceneLoaded += ButtonSounds;
    }

    // Each button carries its click sound, as the editor's button prefab does: on each scene load, the buttons of the
    // scene and of those it kept (BaseScene's dialogs).
    static void ButtonSounds(Scene scene, LoadSceneMode mode)
    {
        foreach (Button button in Host.AllObjects().SelectMany(o => o.GetComponents<Button>()))
        {
            if (button.GetComponent<UIButtonSound>() == null)
                button.gameObject.AddComponent<UIButtonSound>();
        }
    }

    // The result: its stages, four mission rows and four player rows with their leader card's template.
    static void BattleResultScene()
    {
        SubMissionResultController missions = Child<SubMissionResultController>(Root("BattleResultScene", typeof(BattleResultSceneController)).transform, "SubMissions");
        missions.transform.parent.GetComponent<BattleResultSceneController>().subMissionController = missions;
        for (int i = 0; i < 4; i++)
        {
            missions.SubMissionsEntries.Add(Child<SubMissionResultEntry>(missions.transform, "Mission" + i));
            missions.PlayerLuckEntries.Add(Child<PlayerLuckRewardEntry>(missions.transform, "Player" + i));
            missions.PlayerLuckEntries[i].CardEntryPrefab = EntryTemplate<UICardEntry>(missions.PlayerLuckEntries[i].transform);
        }
    }

    static void BattleScene()
    {
        GameObject root = Root("BattleScene", typeof(BattleSceneController)).With(typeof(BattleMapLoader), typeof(EnemyLoader), typeof(EnemyManager), typeof(PlayerManager),
            typeof(PlayerLoader), typeof(BattlePhaseManager), typeof(BattleGameManager), typeof(DamageManager), typeof(BattleFXManager), typeof(EndGameWatcher),
            typeof(BattleNetworkManager), typeof(NetworkEnemyLoader), typeof(BattleUIController), typeof(SkillUIManager), typeof(BattleCameraController),
            typeof(BattleRessourceHolder), typeof(BattleVictoryAnimationController), typeof(SaveManager));
        root.With(typeof(NetworkPlayerLoader)); // the network loaders send and receive on their own views
        foreach (Type net in new[] { typeof(NetworkPlayerLoader), typeof(NetworkEnemyLoader) })
            root.GetComponentInChildren(net, true).gameObject.AddComponent<PhotonView>().gameObject.ViewID(net == typeof(NetworkPlayerLoader) ? 2 : 3);
        root.GetComponentInChildren<EnemyLoader>(true).EnemyEntityContainerPrefab = new GameObject("EnemyContainer", typeof(EntityContainer_Enemy)).GetComponent<EntityContainer_Enemy>();
        root.GetComponentInChildren<EnemyLoader>(true).EnemyEntityContainerPrefab.gameObject.SetActive(false);
        BattleCutInManager cutIns = new GameObject("BattleCutInManager").AddComponent<BattleCutInManager>();
        cutIns.IntroCutIn = new GameObject("Intro", typeof(CutInController_Intro)).GetComponent<CutInController_Intro>();
        cutIns.WinCutIn = new GameObject("Win", typeof(CutInController_Animator)).GetComponent<CutInController_Animator>();
        cutIns.LoseCutIn = new GameObject("Lose", typeof(CutInController_Animator)).GetComponent<CutInController_Animator>();
        cutIns.VictoryCutIn = new GameObject("Victory", typeof(CutInController_Animator)).GetComponent<CutInController_Animator>();
        SkillUIManager skills = root.GetComponentInChildren<SkillUIManager>(true);
        skills.ChainChangeContainer = Child<UITweener>(skills.transform, "ChainChange");
        Child<Text>(skills.ChainChangeContainer.transform, "Label").text = "Chain"; // the chain change prompt's art
        BattleFXManager fx = root.GetComponentInChildren<BattleFXManager>(true);
        fx.FX_DropCoin = new GameObject("FX_DropCoin", typeof(FXController_Particle)).GetComponent<FXController_Particle>();
        fx.FX_DropCommon = new GameObject("FX_DropCommon", typeof(FXController_Particle)).GetComponent<FXController_Particle>();
        fx.FX_DropRare = new GameObject("FX_DropRare", typeof(FXController_Particle)).GetComponent<FXController_Particle>();
    }

    // A map with count enemies of one enemy id, 5 units ahead of the heroes.
    static void Stage(int enemyID, int count)
    {
        for (int i = 0; i < count; i++)
        {
            SpawnPoint_Enemy point = Root("SpawnPoint_Enemy_" + i, typeof(SpawnPoint_Enemy)).GetComponent<SpawnPoint_Enemy>();
            point.ModelId = enemyID;
            point.transform.position = new Vector3(2f * i, 0f, 5f);
        }
        Root("InterestPoint", typeof(InterestPoint), typeof(SafeArea)).transform.position = new Vector3(0f, 0f, 5f);
        Root("NextMapWarpPoint", typeof(NextMapWarpPoint)).transform.position = new Vector3(0f, 0f, 10f);
        Root("ObjectiveItem", typeof(ItemEffect_ObjectiveItem)).transform.position = new Vector3(0f, 0f, 3f);
    }

    // MainScene: its controller and what its editor scene holds; the background controller gets its art (the home
    // background, the scene backgrounds menus borrow) as the inspector gives it.
    static void MainScene()
    {
        GameObject root = Root("MainScene", typeof(MainSceneController)).With(typeof(MainSceneBGController), typeof(MainSceneAccessoryController),
            typeof(MainUI_PortalController), typeof(MainUI_UserInfoController), typeof(UIOrbCounterController), typeof(SaveManager));
        root.With(typeof(BattleQuestStarter), typeof(ADVCheckController));
        root.With(typeof(BannerManager));
        root.With(typeof(SubTutorial_Intro), typeof(SubTutorial_Quest), typeof(SubTutorial_DeckEdit), typeof(SubTutorial_Gacha), typeof(SubTutorial_Outro), typeof(SubTutorial_RefreshLoginBonus));
        MainSceneBGController bg = root.GetComponentInChildren<MainSceneBGController>(true);
        bg.DefaluteHomeBG = new Texture2D();
        bg._bg_tex = Enumerable.Range(0, (int)MainSceneBGController.eSceneBGID.Num).Select(i => (Texture)new Texture2D()).ToArray();
        bg.SceneBG = new[] { Child<RawImage>(bg.transform, "SceneBG1"), Child<RawImage>(bg.transform, "SceneBG2") };
    }

    // The login bonus dialog as its editor prefab nests it: each screen's containers and title image under the screen.
    static void LoginBonusDialog(GameObject root)
    {
        DialogManager dialogs = root.GetComponentInChildren<DialogManager>(true);
        dialogs.LoginBonusDialog = Child<DialogLoginBonusController>(dialogs.transform, "LoginBonusDialog");
        Nest(dialogs.LoginBonusDialog, "nomalLoginParent", "totalLogin", "continueLogin", "NormalLoginTexture");
        Nest(dialogs.LoginBonusDialog, "comebackLoginParent", "comebackLogin", "ComebackLoginTexture");
        Nest(dialogs.LoginBonusDialog, "campaignLoginParent", "campaignLogin", "campainLoginTexture");
    }

    // Sets owner's GameObject field parentField to a new child, and its other fields to new objects of their types under it.
    static void Nest(Component owner, string parentField, params string[] fields)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        GameObject parent = new GameObject(parentField);
        parent.transform.SetParent(owner.transform, false);
        owner.GetType().GetField(parentField, flags).SetValue(owner, parent);
        foreach (string name in fields)
        {
            FieldInfo field = owner.GetType().GetField(name, flags);
            GameObject child = new GameObject(name, field.FieldType);
            child.transform.SetParent(parent.transform, false);
            field.SetValue(owner, child.GetComponent(field.FieldType));
        }
    }

    // The menu scenes UIMenuManager loads, one line each with the menu's controllers (MenuScene).
    static void MenuScenes()
    {
        MenuScene(Menu.Home, typeof(MainUI_HomeController));
        MenuScene(Menu.QuestCategory, typeof(MainUI_QuestCategoryController));
        MenuScene(Menu.AreaSelection, typeof(MainUI_AreaSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.AreaSelection]] += Template<MainUI_AreaSelectionController, UIAreaEntry>("AreaEntryPrefab");
        MenuScene(Menu.QuestSelection, typeof(MainUI_QuestSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.QuestSelection]] += Template<MainUI_QuestSelectionController, UIQuestEntry>("QuestEntryPrefab");
        MenuScene(Menu.QuestConfirmation, typeof(MainUI_QuestConfirmationController));
        MenuScene(Menu.SupportSelection, typeof(MainUI_SupportSelectionController), typeof(APIGenericController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.SupportSelection]] += Template<MainUI_SupportSelectionController, UISupportEntry>("SupportEntryPrefab");
        MenuScene(Menu.Matchmaking, typeof(MainUI_MatchmakingController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Matchmaking]] += MatchmakingSlots;
        MenuScene(Menu.ChapterSelection, typeof(MainUI_ChapterSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.ChapterSelection]] += Template<MainUI_ChapterSelectionController, UIChapterEntry>("ChapterEntryPrefab");
        MenuScene(Menu.DeckSelection, typeof(MainUI_DeckSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.DeckSelection]] += DeckTemplates;
        MenuScene(Menu.DeckEdition, typeof(MainUI_DeckEditionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.DeckEdition]] += DeckTemplates;
        MenuScene(Menu.Multi_DeckSelection);
        MenuScene(Menu.Multi_QuestCategory, typeof(MainUI_Multi_QuestCategoryController));
        MenuScene(Menu.Multi_RoomCodeInput, typeof(MainUI_Multi_RoomCodeInputController));
        MenuScene(Menu.ADVSelection, typeof(MainUI_ADVSelectionController));
        // The story list listens to its own menu (TargetMenu) and fills rows from its prefab.
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.ADVSelection]] += () => Listener<MainUI_ADVSelectionController>("MainUI_ADVSelectionScene").TargetMenu = Listener<MainUI_ADVSelectionController>("MainUI_ADVSelectionScene").GetComponent<UIMenu>();
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.ADVSelection]] += Template<MainUI_ADVSelectionController, UIADVEntry>("ADVEntryPrefab");
        MenuScene(Menu.StoneEvolution);
        MenuScene(Menu.CombineEvolAnimation, typeof(MainUI_CombineEvolAnimationController));
        MenuScene(Menu.CardMenu, typeof(UIMenu).Assembly.GetType("MainUI_CardMenuController")); // internal to the game
        MenuScene(Menu.Inventory, typeof(MainUI_InventoryController));
        MenuScene(Menu.SortCard, typeof(MainUI_CardSortController));
        MenuScene(Menu.Sell);
        MenuScene(Menu.SellRarityConfirm);
        MenuScene(Menu.Deck_ObjectSelection, typeof(MainUI_Deck_ObjectSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Deck_ObjectSelection]] += DeckPickerTemplates;
        MenuScene(Menu.Combine_BaseSelection, typeof(MainUI_Combine_BaseSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Combine_BaseSelection]] += InventoryTemplates;
        MenuScene(Menu.Combine_Combine, typeof(MainUI_CombineController), typeof(APIGenericController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Combine_Combine]] += CombineBaseTemplates;
        MenuScene(Menu.Combine_MaterialSelection, typeof(MainUI_Combine_MaterialSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Combine_MaterialSelection]] += CombineMaterialTemplates;
        MenuScene(Menu.Evolution_BaseSelection, typeof(MainUI_Evolution_BaseSelectionController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Evolution_BaseSelection]] += InventoryTemplates;
        MenuScene(Menu.Evolution, typeof(MainUI_EvolutionController), typeof(MainUI_Evolution_APIController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Evolution]] += EvolutionTemplates;
        MenuScene(Menu.CharacterStatus);
        MenuScene(Menu.CardCollection, typeof(MainUI_CardCollectionController));
        MenuScene(Menu.SortGadget, typeof(MainUI_CardSortController));
        MenuScene(Menu.Gasha, typeof(MainUI_GachaController));
        Host.Scenes["MainUI_GashaScene"] += () => Listener<MainUI_GachaController>("MainUI_GashaScene").GachaEntryPrefab = Resources.Load<MainUI_GachaEntry>("GachaEntry");
        MenuScene(Menu.GashaResult, typeof(MainUI_GachaResultController));
        Host.Scenes["MainUI_GashaResultScene"] += () => Listener<MainUI_GachaResultController>("MainUI_GashaResultScene").EntryPrefab = Resources.Load<MainUI_GachaResultEntry>("GachaResultEntry");
        MenuScene(Menu.Shop);
        MenuScene(Menu.PurchaseUnit);
        MenuScene(Menu.PurchaseQuest);
        MenuScene(Menu.CardBoxExtension, typeof(MainUI_CardBoxExtensionController), typeof(APIGenericController));
        MenuScene(Menu.GadgetBoxExtension, typeof(MainUI_GadgetBoxExtensionController), typeof(APIGenericController));
        MenuScene(Menu.ExchangePoint);
        MenuScene(Menu.Friend, typeof(MainUI_FriendController));
        MenuScene(Menu.FriendList, typeof(MainUI_FriendListController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.FriendList]] += FriendEntryTemplate;
        MenuScene(Menu.Menu);
        MenuScene(Menu.Migration);
        MenuScene(Menu.Collections);
        MenuScene(Menu.UserStatus);
        MenuScene(Menu.UserNameChange, typeof(MainUI_UserNameChangeController));
        MenuScene(Menu.Terms);
        MenuScene(Menu.Present, typeof(MainUI_PresentController));
        Host.Scenes["MainUI_PresentScene"] += PresentEntryTemplate;
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Inventory]] += InventoryTemplates;
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.CardCollection]] += Template<MainUI_CardCollectionController, MainUI_CardCollectionEntry>("EntryPrefab");
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.CardBoxExtension]] += Template<MainUI_CardBoxExtensionController, UICardBoxExtensionEntry>("entryPrefab");
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.GadgetBoxExtension]] += Template<MainUI_GadgetBoxExtensionController, UIGadgetBoxExtensionEntry>("entryPrefab");
        MenuScene(Menu.Challenge, typeof(MainUI_ChallengeController));
        Host.Scenes[UIMenuDefinitions.SceneForMenus[Menu.Challenge]] += ChallengeEntryTemplate;
        MenuScene(Menu.SubGame_SlotSelection);
        MenuScene(Menu.SubGame_SlotDetail);
        MenuScene(Menu.SubGame_Result);
        MenuScene(Menu.EventTopScene, typeof(EventTopSceneController));
        MenuScene(Menu.EventType01_Exchange, typeof(EventExchangeSceneController));
        MenuScene(Menu.EventType01_Reward, typeof(EventRewardSceneController));
        Host.Prefabs["Top/Event001001_Top"] = root => { EventUIController top = root.AddComponent<EventUIController>(); top.Menus = new[] { Menu.EventType01_Exchange, Menu.EventType01_Reward }; top._scene_text = new TextAsset("EventTopClosedDate_Text\tThe festival ends {0}"); };
        Host.Prefabs["Exchange/Event001001_ExchangeSceneContainer"] = root => EventExchangeContainer(root.AddComponent<EventType01_ExchangeManager>());
        Host.Prefabs["Reward/Event001001_RewardSceneContainer"] = root => EventRewardContainer(root.AddComponent<EventType01_RewardManager>());
        Host.Prefabs["Reward/Event001001_ChallengeInfoPopup"] = root => EventChallengePopup(root.AddComponent<EventUI_ChallengeDetailsController>());
    }

    // The fade overlay of the screen manager (kept across scenes by BaseContainer).
    static void ScreenFade()
    {
        Animator fade = new GameObject("ScreenAnimator").AddComponent<Animator>();
        ScreenManager screen = fade.gameObject.scene.GetRootGameObjects()[0].GetComponentInChildren<ScreenManager>(true);
        fade.transform.SetParent(screen.transform, false);
        fade.updateMode = AnimatorUpdateMode.UnscaledTime;
        screen.ScreenAnimator = fade;
    }

    // The card and gadget details dialogs under the dialog manager (kept across scenes by BaseContainer); the icon
    // inside the card's stats is made from an icon template.
    static void DetailDialogs()
    {
        GameObject anchor = new GameObject("DetailDialogs");
        DialogManager dialogs = anchor.scene.GetRootGameObjects()[0].GetComponentInChildren<DialogManager>(true);
        anchor.transform.SetParent(dialogs.transform, false);
        dialogs.CardDetailController = Child<DialogCardDetailController>(anchor.transform, "CardDetailDialog");
        dialogs.GadgetDetailController = Child<DialogGadgetDetailController>(anchor.transform, "GadgetDetailDialog");
        UIObjectDetails details = Child<UIObjectDetails>(dialogs.CardDetailController.transform, "Details");
        details.Entry = details.gameObject.AddComponent<UIGenericEntry>();
        dialogs.CardDetailController.Details = details;
        typeof(UIGenericEntry).GetField("cardEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(details.Entry, EntryTemplate<UICardEntry>(anchor.transform));
    }

    // An icon's template (UICardEntry, UIGadgetEntry): an active object under an inactive one of its own (a root unless
    // a parent is given), as a prefab is no scene object; its lock overlays carry their Image as the prefab's do.
    public static T EntryTemplate<T>(Transform parent = null) where T : Component
    {
        GameObject holder = new GameObject(typeof(T).Name + "Template");
        holder.transform.SetParent(parent, false);
        holder.SetActive(false);
        GameObject template = new GameObject(typeof(T).Name, typeof(T));
        template.transform.SetParent(holder.transform, false);
        foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("Lock_")))
        {
            field.SetValue(template.GetComponent<T>(), Child<Image>(template.transform, field.Name).gameObject);
        }
        // A picked icon's number sits on its selected mark, so it hides with the mark.
        if (template.GetComponent<T>() is IconBase icon && typeof(T).GetField("SelectedIcon") is FieldInfo selected)
        {
            selected.SetValue(icon, Child<Image>(template.transform, "SelectedIcon"));
            icon.SelectNumberText = Child<Text>(((Image)selected.GetValue(icon)).transform, "SelectNumberText");
        }
        return template.GetComponent<T>();
    }

    // Gives the owner's prefab field, in the scene being built, an icon template.
    public static Action Template<TOwner, TEntry>(string field) where TOwner : Component where TEntry : Component
    {
        return () =>
        {
            TEntry template = EntryTemplate<TEntry>();
            TOwner owner = template.gameObject.scene.GetRootGameObjects()[0].GetComponentInChildren<TOwner>(true);
            typeof(TOwner).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, template);
        };
    }

    // The lists of an inventory menu (or a picker built on it), as roots of their own with their icons' templates.
    public static void InventoryTemplates()
    {
        GameObject cards = Root("CardInventory", typeof(CardInventory));
        MainUI_InventoryController inventory = cards.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_InventoryController>(true);
        inventory.CardInventory = cards.GetComponent<CardInventory>();
        inventory.CardInventory.EntryPrefab = EntryTemplate<UICardEntry>();
        inventory.GadgetInventory = Root("GadgetInventory", typeof(GadgetInventory)).GetComponent<GadgetInventory>();
        inventory.GadgetInventory.EntryPrefab = EntryTemplate<UIGadgetEntry>();
    }

    // The matchmaking menu's player slots: the four, three and two player layouts.
    static void MatchmakingSlots()
    {
        GameObject slots = new GameObject("MatchmakingSlots");
        MainUI_MatchmakingController menu = slots.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_MatchmakingController>(true);
        slots.transform.SetParent(menu.transform, false); // shown and hidden with the menu
        int count = 4;
        foreach (List<MatchmakingEntryController> entries in new[] { menu.MatchmakingEntries, menu.MatchmakingEntries_Three, menu.MatchmakingEntries_Two })
        {
            for (int i = 0; i < count; i++)
                entries.Add(Child<MatchmakingEntryController>(slots.transform, "Slot" + count + "_" + i));
            count--;
        }
    }

    // A deck menu's page as its prefab (a template as EntryTemplate's): three character rows, each with its card and
    // gadget icons' templates, its stats (with a card icon) and three gadget slots; the edition's title art and API.
    public static void DeckTemplates()
    {
        GameObject holder = new GameObject("DeckEntryTemplate");
        MainUI_DeckController decks = holder.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_DeckController>(true);
        holder.SetActive(false);
        UICardEntry card = EntryTemplate<UICardEntry>(holder.transform);
        UIGadgetEntry gadget = EntryTemplate<UIGadgetEntry>(holder.transform);
        decks.DeckEntryPrefab = Child<MainUI_Deck_DeckEntry>(holder.transform, "DeckEntry");
        for (int i = 0; i < Models.UserDeck.CharacterCount; i++)
        {
            MainUI_Deck_CharacterEntry row = Child<MainUI_Deck_CharacterEntry>(decks.DeckEntryPrefab.transform, "Character" + i);
            row.CardEntryPrefab = card;
            row.GadgetEntryPrefab = gadget;
            row.CardDetails = Child<UIObjectDetails>(row.transform, "CardDetails");
            row.CardDetails.Entry = row.CardDetails.gameObject.AddComponent<UIGenericEntry>();
            typeof(UIGenericEntry).GetField("cardEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(row.CardDetails.Entry, card);
            for (int slot = 0; slot < 3; slot++)
            {
                row.SubCardEntryHolders.Add(Child<RectTransform>(row.transform, "SubCard" + slot));
                row.EmptySubSlots.Add(Child<Image>(row.transform, "EmptySubSlot" + slot).gameObject);
                row.LockedSubSlots.Add(Child<Image>(row.transform, "LockedSubSlot" + slot).gameObject);
                row.sub_slot_lv.Add(Child<Text>(row.transform, "SubSlotLv" + slot));
            }
            decks.DeckEntryPrefab.Characters.Add(row);
        }
        // The saves run while the picker hides the menu: the API controller sits on the scene's root.
        decks.APIController = holder.scene.GetRootGameObjects()[0].AddComponent<MainUI_Deck_APIController>();
        if (decks is MainUI_DeckEditionController)
            ((MainUI_DeckEditionController)decks).scene_title = Sprite.Create(new Texture2D(), new Rect(0f, 0f, 2f, 2f), Vector2.zero);
    }

    // The deck picker: the inventory lists, and its pop-up (the object's details with its icon) whose confirm button
    // hands the object to the picker.
    static void DeckPickerTemplates()
    {
        InventoryTemplates();
        MainUI_Deck_ObjectSelectionController picker = Listener<MainUI_Deck_ObjectSelectionController>(UIMenuDefinitions.SceneForMenus[Menu.Deck_ObjectSelection]);
        picker.ObjectConfirmation = Child<UIObjectConfirmationPopUp>(picker.transform, "ObjectConfirmation");
        picker.ObjectConfirmation.gameObject.SetActive(false);
        picker.ObjectConfirmation.Details = Child<UIObjectDetails>(picker.ObjectConfirmation.transform, "Details");
        UIGenericEntry icon = picker.ObjectConfirmation.Details.Entry = picker.ObjectConfirmation.Details.gameObject.AddComponent<UIGenericEntry>();
        typeof(UIGenericEntry).GetField("cardEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(icon, EntryTemplate<UICardEntry>());
        typeof(UIGenericEntry).GetField("gadgetEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(icon, EntryTemplate<UIGadgetEntry>());
        picker.ObjectConfirmation.OnConfirm += picker.OnConfirmEntry;
        Wire(picker.ObjectConfirmation, "ConfirmButton", "OnTap_Confirm");
    }

    // The combine menu's base slot with its icons' templates.
    static void CombineBaseTemplates()
    {
        MainUI_CombineController combine = Listener<MainUI_CombineController>(UIMenuDefinitions.SceneForMenus[Menu.Combine_Combine]);
        combine.BaseEntry = Child<UICardCombineMaterialEntry>(combine.transform, "BaseEntry");
        combine.BaseEntry.CardEntryPrefab = EntryTemplate<UICardEntry>();
        combine.BaseEntry.GadgetEntryPrefab = EntryTemplate<UIGadgetEntry>();
    }

    // The evolution menu's details of the base and its page template (the evolved form's details and its material slots).
    static void EvolutionTemplates()
    {
        MainUI_EvolutionController evolution = Listener<MainUI_EvolutionController>(UIMenuDefinitions.SceneForMenus[Menu.Evolution]);
        evolution.CardDetails = EvolutionDetails(evolution.transform);
        evolution.APIController = evolution.GetComponent<MainUI_Evolution_APIController>();
        GameObject entry = Root("EvolutionEntry", typeof(MainUI_EvolutionEntry));
        entry.SetActive(false);
        evolution.EvolutionEntryPrefab = entry.GetComponent<MainUI_EvolutionEntry>();
        evolution.EvolutionEntryPrefab.CardDetails = EvolutionDetails(entry.transform);
        UICardEntry card = EntryTemplate<UICardEntry>();
        UIGadgetEntry gadget = EntryTemplate<UIGadgetEntry>();
        UIStoneEntry stone = EntryTemplate<UIStoneEntry>();
        for (int slot = 0; slot < 3; slot++)
        {
            UICardCombineMaterialEntry material = Child<UICardCombineMaterialEntry>(entry.transform, "Material" + slot);
            material.CardEntryPrefab = card;
            material.GadgetEntryPrefab = gadget;
            material.StoneEntryPrefab = stone;
            evolution.EvolutionEntryPrefab.MaterialEntries.Add(material);
        }
    }

    static UIObjectDetails EvolutionDetails(Transform parent)
    {
        UIObjectDetails details = Child<UIObjectDetails>(parent, "CardDetails");
        details.Entry = details.gameObject.AddComponent<UIGenericEntry>();
        typeof(UIGenericEntry).GetField("cardEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(details.Entry, EntryTemplate<UICardEntry>(details.transform));
        typeof(UIGenericEntry).GetField("gadgetEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(details.Entry, EntryTemplate<UIGadgetEntry>(details.transform));
        return details;
    }

    // The material lists of the combine picker: its card menu with the inventory lists, its stone list and their icons.
    static void CombineMaterialTemplates()
    {
        MainUI_Combine_MaterialSelectionController picker = Listener<MainUI_Combine_MaterialSelectionController>(UIMenuDefinitions.SceneForMenus[Menu.Combine_MaterialSelection]);
        picker.CardMenu = Child<MainUI_Combine_ObjectMaterialMenu>(picker.transform, "CardMenu");
        InventoryTemplates();
        picker.StoneMenu = Child<MainUI_Combine_StoneMaterialMenu>(picker.transform, "StoneMenu");
        picker.StoneMenu.EntryPrefab = EntryTemplate<UIStoneEntry>();
    }

    // A friend row as its prefab: the name, the last login and the leader card's icon.
    static void FriendEntryTemplate()
    {
        GameObject template = Root("FriendEntry", typeof(UIFriendListEntry));
        template.SetActive(false);
        typeof(UIFriendListEntry).GetField("cardEntry", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(template.GetComponent<UIFriendListEntry>(), Child<UICardEntry>(template.transform, "CardEntry"));
        MainUI_FriendListController list = template.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_FriendListController>(true);
        typeof(MainUI_FriendListController).GetField("entryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(list, template.GetComponent<UIFriendListEntry>());
    }

    static void ChallengeEntryTemplate()
    {
        GameObject template = Root("ChallengeEntry", typeof(UIChallengeEntry));
        template.SetActive(false);
        template.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_ChallengeController>(true).EntryPrefab = template.GetComponent<UIChallengeEntry>();
        // The reward's tile holds an item icon template, as its prefab does.
        object display = typeof(UIChallengeEntry).GetField("RewardDisplay", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(template.GetComponent<UIChallengeEntry>());
        UIGenericEntry reward = Child<UIGenericEntry>(template.transform, "Reward");
        display.GetType().GetField("GenericEntryPrefab").SetValue(display, reward);
        typeof(UIGenericEntry).GetField("itemEntryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reward, EntryTemplate<UIItemEntry>(template.transform));
    }

    // The present rows' template as their prefab: an inactive root of its own, as a prefab is no scene object, whose icon
    // holds each kind's template.
    static void PresentEntryTemplate()
    {
        GameObject template = Root("PresentEntry", typeof(UIPresentEntry));
        template.SetActive(false);
        template.GetComponent<UIPresentEntry>().EntryPrefab = GenericEntry<UIGenericEntry>(template.transform);
        template.scene.GetRootGameObjects()[0].GetComponentInChildren<MainUI_PresentController>(true).EntryPrefab = template.GetComponent<UIPresentEntry>();
    }

    // The gacha list's rows (an entry's period box holds its "Text") and the result rows, as prefabs.
    static void GachaPrefabs()
    {
        Host.Prefabs["GachaButtonEntry"] = root => root.AddComponent<MainUI_GachaButtonEntry>();
        Host.Prefabs["GachaResultEntry"] = root => root.AddComponent<Animator>().gameObject.AddComponent<MainUI_GachaResultEntry>();
        Host.Prefabs["GachaEntry"] = root =>
        {
            MainUI_GachaEntry entry = root.AddComponent<MainUI_GachaEntry>();
            entry.GachaPeriod = Child<Image>(root.transform, "GachaPeriod").gameObject;
            Child<Text>(entry.GachaPeriod.transform, "Text");
            entry.ButtonEntryPrefab = Resources.Load<MainUI_GachaButtonEntry>("GachaButtonEntry");
        };
    }

    // The listener C of the menu scene being built.
    static C Listener<C>(string scene) where C : Component
    {
        return SceneManager.GetSceneByName(scene).GetRootGameObjects()[0].GetComponentInChildren<C>(true);
    }

    // The controllers (listeners) of each menu of the table.
    static readonly Dictionary<Menu, Type[]> MenuListeners = new Dictionary<Menu, Type[]>();

    // The scene of the menu (UIMenuDefinitions.SceneForMenus) gets a UIScene root and, below it, one object per menu of
    // that scene, named after it, with a UIMenu of that MenuType, a Canvas and the menu's listeners. Given again, a
    // menu's listeners replace the earlier ones.
    public static void MenuScene(Menu menu, params Type[] listeners)
    {
        string scene = UIMenuDefinitions.SceneForMenus[menu];
        MenuListeners[menu] = listeners;
        Host.Scenes[scene] = () =>
        {
            GameObject root = Root(scene, typeof(UIScene));
            foreach (Menu each in MenuListeners.Keys.Where(m => UIMenuDefinitions.SceneForMenus[m] == scene))
            {
                UIMenu item = Child<UIMenu>(root.transform, each.ToString());
                item.MenuType = each;
                foreach (Type component in MenuListeners[each].Prepend(typeof(Canvas)))
                {
                    item.gameObject.AddComponent(component);
                }
            }
        };
    }

    // The event's exchange screen: its row template holds a full reward icon (each kind's template with its overlays).
    static void EventExchangeContainer(EventType01_ExchangeManager manager)
    {
        EventUIExchangePointEntry row = EntryTemplate<EventUIExchangePointEntry>(manager.transform);
        row.entry = GenericEntry<EventUIGenericEntry>(row.transform);
        typeof(EventType01_ExchangeManager).GetField("entryPrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, row);
    }

    // A reward icon's template (UIGenericEntry, EventUIGenericEntry) holding each kind's template.
    static T GenericEntry<T>(Transform parent) where T : Component
    {
        T entry = EntryTemplate<T>(parent);
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.Name.EndsWith("EntryPrefab")))
            f.SetValue(entry, typeof(SceneTable).GetMethod("EntryTemplate").MakeGenericMethod(f.FieldType).Invoke(null, new object[] { entry.transform }));
        return entry;
    }

    // The event's reward screen: its mission and ranking views, each with a "no item" text.
    static void EventRewardContainer(EventType01_RewardManager manager)
    {
        manager.viewr = new[] { Child<Transform>(manager.transform, "Mission").gameObject, Child<Transform>(manager.transform, "Ranking").gameObject };
        manager.no_itme_text = new[] { Child<Text>(manager.viewr[0].transform, "None"), Child<Text>(manager.viewr[1].transform, "None") };
        foreach (string name in new[] { "ChallengeEntryPrefab", "CompletedChallengeEntryPrefab" })
            typeof(EventType01_RewardManager).GetField(name).SetValue(manager, EventChallengeEntry(EntryTemplate<EventUIChallengeEntry>(manager.transform)));
    }

    // The challenge details popup: its menu, hidden until opened, holds a challenge row and the description.
    static void EventChallengePopup(EventUI_ChallengeDetailsController popup)
    {
        popup.selfMenu = Child<UIMenu>(popup.transform, "ChallengeInfo");
        popup.selfMenu.gameObject.SetActive(false);
        popup.ChallengeEntry = EventChallengeEntry(Child<EventUIChallengeEntry>(popup.selfMenu.transform, "ChallengeEntry"));
        popup.Description = Child<Text>(popup.selfMenu.transform, "Description");
    }

    // A challenge row whose reward shows in a full reward icon.
    static EventUIChallengeEntry EventChallengeEntry(EventUIChallengeEntry entry)
    {
        FieldInfo display = typeof(EventUIChallengeEntry).GetField("RewardDisplay", BindingFlags.NonPublic | BindingFlags.Instance);
        object rewards = Activator.CreateInstance(display.FieldType);
        display.FieldType.GetField("GenericEntryPrefab").SetValue(rewards, GenericEntry<EventUIGenericEntry>(entry.transform));
        display.SetValue(entry, rewards);
        return entry;
    }

    // The buttons the tutorial highlights (a tap on the highlight presses them), wired as in the editor.
    static void TutorialButtons()
    {
        foreach ((Menu menu, string type, string field, string method) button in new[] { (Menu.QuestCategory, "MainUI_QuestCategoryController", "MainQuestButton", "OnTap_MainQuest"),
            (Menu.QuestConfirmation, "MainUI_QuestConfirmationController", "SoloButton", "OnTap_Solo"), (Menu.DeckSelection, "MainUI_DeckSelectionController", "StartButton", "OnTap_LaunchQuest"),
            (Menu.CardMenu, "MainUI_CardMenuController", "DeckEditButton", "OnTap_DeckEdit") })
        {
            string scene = UIMenuDefinitions.SceneForMenus[button.menu];
            Host.Scenes[scene] += () => Wire(SceneManager.GetSceneByName(scene).GetRootGameObjects()[0].GetComponentInChildren(typeof(UIMenu).Assembly.GetType(button.type), true), button.field, button.method);
        }
        Host.Scenes["BaseScene"] += () => { DialogManager dialogs = Listener<DialogManager>("BaseScene"); dialogs.YESNOController = Child<DialogYESNOController>(dialogs.transform, "YESNOController"); Wire(dialogs.YESNOController, "YESButton", "OnTap_YES"); };
    }

    // The owner's button field (a Button or its object) gets a new child Button calling the owner's method.
    static void Wire(Component owner, string field, string method)
    {
        Button button = Child<Button>(owner.transform, field);
        FieldInfo f = owner.GetType().GetField(field);
        f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)button.gameObject : button);
        button.onClick.AddListener(() => owner.GetType().GetMethod(method).Invoke(owner, null));
    }

    // A new child object of parent, named name, carrying a T.
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new GameObject(name, typeof(T));
        child.transform.SetParent(parent, false);
        return child.GetComponent<T>();
    }

    public static GameObject Root(string name, params Type[] components)
    {
        return new GameObject(name, components);
    }

    /// <summary>Adds one child object per component type, named after it.</summary>
    public static GameObject With(this GameObject root, params Type[] children)
    {
        foreach (Type child in children)
        {
            new GameObject(child.Name, child).transform.SetParent(root.transform, false);
        }
        return root;
    }

    /// <summary>A scene's PhotonView has the fixed ID the editor gives it, the same in every client.</summary>
    public static GameObject ViewID(this GameObject owner, int viewID)
    {
        owner.GetComponent<PhotonView>().viewID = viewID;
        return owner;
    }
}

/// <summary>A scene controller with nothing of its own, for scenes that need one (tests build some with it).</summary>
public class BootSceneController : ASceneController
{
}
