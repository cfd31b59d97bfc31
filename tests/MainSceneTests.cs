using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Menu = UIMenuDefinitions.Menu;

public class MainSceneTests
{
    static UIMenuManager Menus { get { return UIMenuManager.GetInstance; } }

    static DialogManager Dialogs { get { return DialogManager.GetInstance; } }

    static T Find<T>(string name) where T : Component
    {
        return GameBoot.Live<T>().First(c => c.name == name);
    }

    // A new player through the title and the bundles into MainScene: the first login of the day.
    internal static GameBoot FirstStart()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        Host.Tap();
        game.Wait();
        return game;
    }

    // Calls a method of a live component as the start's `call` does, then waits.
    internal static void Do(GameBoot game, string call)
    {
        game.Run("call " + call);
        game.Wait();
    }

    // The next start of that player the same day, past the tutorial (kept on the device), at Home; the server may
    // have news that opens by itself.
    internal static GameBoot NextStart(GameBoot game, params int[] forceNews)
    {
        PlayerPrefsHelper.SetTutorialStep((int)TutorialManager.TutorialSteps.Finished);
        game.Stop();
        game = GameBoot.Boot(game.DataDir);
        game.Server.ForceNews.AddRange(forceNews);
        game.Wait();
        Host.Tap();
        game.Wait();
        return game;
    }

    // Counts the hooks UIMenu passes to its menu's controller.
    class CountingListener : AUIMenuEventListener
    {
        public int Activated, RemovedFromHistory;

        public override void OnMenuActivate()
        {
            Activated++;
        }

        public override void OnRemoveFromHistory()
        {
            RemovedFromHistory++;
        }
    }

    [Fact]
    public void FirstLoginOfADayShowsTheBonusScreensThenThePresentsAndLaterStartsAskAboutASaveOrShowTheNews()
    {
        // The server gives the bonus once the tutorial is finished.
        GameBoot game = LoginTests.LogInNewPlayer();
        game.Server.State.Users[0].data.tutorial = (int)TutorialManager.TutorialSteps.Finished;
        game.Server.State.Save(System.IO.Path.Combine(game.DataDir, "server.json"));
        game = NextStart(game);
        DialogLoginBonusController bonus = Dialogs.LoginBonusDialog;
        Assert.False(Dialogs.TipsController.IsOpen);
        Assert.True(SoundManager.PlayingBGMNameCheck("2"));
        Assert.True(bonus.IsOpen);
        Assert.Equal("Spring Festival", Find<Text>("EventName").text);
        bonus.OnTap_Button();
        Assert.Equal("1", Find<Text>("Days").text);
        bonus.OnTap_Button();
        game.Wait();
        Assert.Equal(Menu.Present, Menus.CurrentMenu.MenuType);
        Assert.False(WebModelData.GetInstance.UserInfos.login.HaveToViewLoginBonusWindow);

        // A second opening (here a comeback) still loads its screen's title image.
        WebModelData.GetInstance.UserInfos.login.comeback_rank = 1;
        DialogManager.OpenDialog_LoginBonus();
        bonus.OnTap_Button();
        game.Wait();
        Assert.NotNull(Find<RawImage>("ComebackLoginTexture").texture);

        PlayerPrefsHelper.SetIntValue("key_save_battle_map_index", 1);
        game = NextStart(game, 7);
        Assert.False(Dialogs.LoginBonusDialog.IsOpen);
        Assert.Equal(Localization.Get("Main_SaveData_SaveDataFound"), Dialogs.YESNOController.Content.text);
        Dialogs.YESNOController.OnTap_NO();
        Assert.False(SaveManager.GetInstance.HasValidSave());

        game = NextStart(game, 7);
        Assert.True(Dialogs.WebViewController.IsOpen);
        Assert.Equal(0, PlayerPrefsHelper.CheckForceNews());
        Assert.Empty(Host.Errors);
    }

    // A full card box (3 of 3) is told of at MainScene's start once the bonus screens and the presents are closed; its
    // OK opens the card menu.
    [Fact]
    public void AFullCardBoxIsToldOfAfterTheBonusAndPresentsAndOKOpensTheCardMenu()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        game.Server.State.Users[0].data.tutorial = (int)TutorialManager.TutorialSteps.Finished;
        game.Server.State.Users[0].data.item.Find(i => i.id == 5).num = 3;
        game.Server.State.Save(System.IO.Path.Combine(game.DataDir, "server.json"));
        game = NextStart(game);
        Dialogs.LoginBonusDialog.OnTap_Button();
        Dialogs.LoginBonusDialog.OnTap_Button();
        game.Wait();
        Assert.Equal(Menu.Present, Menus.CurrentMenu.MenuType);
        Assert.False(Dialogs.OKController.IsOpen);
        Do(game, "UIBackButtonController.OnTap_Back");
        Assert.Equal(Localization.Get("ERROR_CARD_MAX_COUNT"), Dialogs.OKController.Content.text);
        Do(game, "DialogOKController.OnTap_OK");
        Assert.Equal(Menu.CardMenu, Menus.CurrentMenu.MenuType);
    }

    // A typed press of a dialog's button reaches its click sound as a tap would; show tells the sound effect played last.
    [Fact]
    public void APressedDialogButtonPlaysItsClickSoundAndShowTellsIt()
    {
        GameBoot game = NextStart(FirstStart());
        Do(game, "MainUI_PortalController.Tap_Gacha");
        Do(game, "MainUI_GachaButtonEntry.OnTap_Entry");
        Assert.Contains("sound: bgm 2, last se none", game.Show());
        Assert.Equal("pressed DialogYESNOController.YESButton", game.Run("press DialogYESNOController.YESButton"));
        Assert.Contains("sound: bgm 2, last se se1", game.Show());
        Assert.True(Object.FindObjectOfType<MainUI_GachaController>().IsExecutingGacha);
        // No handler of the scene table is on an entry's button: the press says only its click sound heard it.
        Assert.EndsWith(": no handler but its click sound heard it (reach its method with call)", game.Run("press MainUI_GachaButtonEntry#2.Button"));
    }

    [Fact]
    public void ThePortalOpensTheCardGachaAndQuestMenusBackReturnsAndEscapeAtHomeAsksToQuit()
    {
        GameBoot game = NextStart(FirstStart());
        SceneTable.MenuScene(Menu.CardMenu, typeof(CountingListener));
        MainUI_PortalController portal = Object.FindObjectOfType<MainUI_PortalController>();
        Assert.Equal(Menu.Home, Menus.CurrentMenu.MenuType);

        portal.Tap_Character();
        Host.Frame();
        Assert.True(Dialogs.LoadingIconController.IsOpen);
        Assert.True(WorldManager.GetInstance.HasLoadingLock(Menus));
        game.Wait();
        Assert.Equal(Menu.CardMenu, Menus.CurrentMenu.MenuType);
        Assert.Equal(1, Object.FindObjectOfType<CountingListener>().Activated);
        portal.Tap_Gacha();
        game.Wait();
        Assert.Equal(Menu.Gasha, Menus.CurrentMenu.MenuType);
        portal.Tap_Quest();
        game.Wait();
        Assert.Equal(Menu.QuestCategory, Menus.CurrentMenu.MenuType);
        Object.FindObjectOfType<UIBackButtonController>().OnTap_Back();
        game.Wait();
        Assert.Equal(Menu.Home, Menus.CurrentMenu.MenuType);

        // Back within a history: the replaced menu returns and the one left is removed once.
        Menus.ReplaceMenu(Menu.CardMenu);
        game.Wait();
        CountingListener cardMenu = GameBoot.Live<CountingListener>()[0];
        int removed = cardMenu.RemovedFromHistory;
        Menus.Back();
        game.Wait();
        Assert.Equal(Menu.Home, Menus.CurrentMenu.MenuType);
        Assert.Equal(removed + 1, cardMenu.RemovedFromHistory);

        // Leaving Matchmaking (the room of an online quest) asks first; Escape at Home asks to quit.
        WebModelData.GetInstance.CurrentQuestModel.SelectedQuest = WebModelData.GetInstance.MasterData.Quests.Find(x => x.quest_id == 2);
        Menus.ReplaceMenu(Menu.Matchmaking);
        game.Wait();
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.Equal(Localization.Get("Dialog_ExitMenu_Confirmation"), Dialogs.YESNOController.Content.text);
        Dialogs.YESNOController.OnTap_YES();
        game.Wait();
        Assert.Equal(Menu.Home, Menus.CurrentMenu.MenuType);
        Host.PressKey(KeyCode.Escape);
        game.Wait();
        Assert.True(Dialogs.YESNOController.IsOpen);
        Assert.Equal(Localization.Get("Dialog_Game_Exit"), Dialogs.YESNOController.Content.text);
        // An answer may ask a follow-up question in the same dialog.
        DialogManager.OpenDialog_YESNO("Sure?", null, () => DialogManager.OpenDialog_YESNO("Really?"));
        Dialogs.YESNOController.OnTap_NO();
        Assert.Equal("Really?", Dialogs.YESNOController.Content.text);
        Assert.True(Dialogs.YESNOController.IsOpen);
        Assert.Empty(Host.Errors.Where(e => !e.StartsWith("Trying to display quest header"))); // the host's own join logs it again
    }

    [Fact]
    public void HomeShowsItsBackgroundAndModelAndMenusBorrowTheHeaderBackgroundsAndStoryButton()
    {
        GameBoot game = NextStart(FirstStart());
        MainSceneBGController bg = MainSceneBGController.GetInstance;
        Assert.Same(bg.DefaluteHomeBG, bg.HomeBG.texture);
        Assert.Equal(1f, bg.HomeBGTweener.tweenFactor);
        Assert.NotNull(Find<Transform>("1001002_HomeModel(Clone)"));

        // Coming back Home fades the home background out and in again.
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Character();
        game.Wait();
        Object.FindObjectOfType<MainUI_PortalController>().Tap_Home();
        float lowest = 1f;
        BattleTests.Until(() => (lowest = Mathf.Min(lowest, bg.HomeBGTweener.tweenFactor)) == 0f && bg.HomeBGTweener.tweenFactor == 1f, 900);
        Assert.Equal(0f, lowest);
        Assert.Equal(1f, bg.HomeBGTweener.tweenFactor);

        WebModelData data = WebModelData.GetInstance;
        bg.SetBG(data.MasterData.Areas.Find(a => a.bg_id == 2));
        bg.SetChapterHeader(data.MasterData.Chapters.Chapters[0]);
        bg.SetQuestHeader(data.MasterData.Quests.Find(q => q.quest_id == 1));
        game.Wait();
        Assert.NotNull(bg.QuestBG.texture);
        Assert.NotNull(bg.ChapterHeader.texture);
        Assert.Equal(1f, bg.ChapterHeaderTweener.tweenFactor);
        Assert.Equal("First Steps", bg.QuestEntry.QuestName.text);

        // A menu borrows the header, fudda and a scene background, then gives them back.
        Transform holder = Menus.CurrentMenu.transform;
        bg.SetHeaderParents(holder, true, null);
        bg.SetFuddaParents(holder);
        bg.SetSceneBG(MainSceneBGController.eSceneBGID.gasha_bg, holder);
        Assert.Same(holder, bg.SceneUIHeader.transform.parent);
        Assert.True(bg.SceneUIHeader.help.activeSelf);
        bg.SceneUIPartsLock = false;
        bg.BackAllSceneParts();
        Assert.Same(bg.SceneUIParents, bg.SceneUIHeader.transform.parent);
        Assert.Same(bg.SceneUIParents, bg.SceneUIFudda.transform.parent);
        Assert.Same(bg.SceneBGParents, bg.SceneBG[0].transform.parent);

        MainSceneAccessoryController accessories = MainSceneAccessoryController.GetInstance;
        accessories.SetStoryButtonVisible(true);
        accessories.SetStoryButtonVisible(true);
        accessories.SetStoryButtonVisible(false);
        Assert.True(accessories.StoryButtonController.gameObject.activeSelf);
        accessories.SetStoryButtonVisible(false);
        Assert.False(accessories.StoryButtonController.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeaderShowsLevelStaminaAndOrbsAndTheOrbCounterOpensTheShop()
    {
        GameBoot game = NextStart(FirstStart());
        MainUI_UserInfoController header = Object.FindObjectOfType<MainUI_UserInfoController>();
        Text orbCount = Object.FindObjectOfType<UIOrbCounterController>().OrbCount;
        Assert.Equal("1", header.Level.text);
        Assert.Equal("45/45", header.Stamina.text);
        Assert.Equal("50", header.Orb.text);
        Assert.Equal("50", orbCount.text);

        UserInfos user = WebModelData.GetInstance.UserInfos;
        user.SetStamina(30);
        user.SetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem, 5);
        MainUI_UserInfoController.Refresh();
        Assert.Equal("30/45", header.Stamina.text);
        Assert.Equal("55", header.Orb.text);
        Assert.Equal("55", orbCount.text);

        game.Run("call UIOrbCounterController.OnTap_Add");
        Assert.True(Dialogs.ShopController.IsOpen);
        Dialogs.ShopController.Close();
        Assert.Equal("55", orbCount.text);
    }
}
