using System.Collections.Generic;

/// <summary>
/// Opens and closes the shared dialogs of BaseScene, and keeps which dialogs are open, most recent
/// last. The back button goes to the most recent one.
/// </summary>
public class DialogManager : MonoSingleton<DialogManager>
{
    #region Inspector Variables

    public DialogOKController OKController;
    public DialogYESNOController YESNOController;
    public DialogLoadingIconController LoadingIconController;
    public DialogTipsController TipsController;
    public DialogLoading_NetworkConnect LoadingNetworkConnectController;
    public DialogDownloadGaugeController DownloadGaugeController;
    public DialogAgreementController AgreementController;
    public DialogStaminaController StaminaController;
    public DialogInventoryExpandController InventoryExpandController;
    public DialogWebViewController WebViewController;
    public DialogCardDetailController CardDetailController;
    public DialogGadgetDetailController GadgetDetailController;
    public DialogLoginBonusController LoginBonusDialog;
    public DialogShopController ShopController;
    public DialogFriendController FriendDialog;

    #endregion

    /// <summary>
    /// Most recent last. SetDialogOpen removes the dialog before adding it, so a reopened dialog
    /// moves to the end and never appears twice.
    /// </summary>
    private List<ADialog> openDialogs = new List<ADialog>();

    #region MonoBehaviour

    private void Update()
    {
        // The back button acts only on the topmost dialog. It is eaten even when that dialog can't
        // be escaped, so nothing beneath reacts to it.
        if (HasAnyDialogOpen() && InputManager.PressedBackButton())
        {
            ADialog dialog = openDialogs[openDialogs.Count - 1];
            if (dialog.IsEscapable)
            {
                dialog.OnEscape();
            }
            InputManager.EatBackButtonEvent();
        }
    }

    #endregion

    #region Dialogs

    public void SetDialogOpen(ADialog dialog, bool open)
    {
        openDialogs.Remove(dialog);
        if (open)
        {
            openDialogs.Add(dialog);
        }
    }

    public static bool HasAnyDialogOpen()
    {
        // Dialogs destroyed while open are dropped.
        GetInstance.openDialogs.RemoveAll(x => x == null);
        return GetInstance.openDialogs.Count > 0;
    }

    public static void CloseAllDialogs()
    {
        // The counted dialogs are closed whatever their counts are.
        GetInstance.LoadingIconController.ForceClose();
        GetInstance.DownloadGaugeController.ForceClose();
        // The loop runs over a copy so the list may change while the dialogs close, newest first.
        List<ADialog> dialogs = new List<ADialog>(GetInstance.openDialogs);
        for (int i = dialogs.Count - 1; i >= 0; i--)
        {
            if (dialogs[i] != null)
            {
                dialogs[i].Close();
            }
        }
    }

    public static void OpenDialog_OK(string content, System.Action onTapOK = null, bool forceInFront = false)
    {
        GetInstance.OKController.OpenDialog(content, onTapOK, forceInFront);
    }

    public static void CloseDialog_OK()
    {
        GetInstance.OKController.Close();
    }

    /// <summary>
    /// Asks to confirm taking a reward: the text, then the reward's name.
    /// </summary>
    public static void OpenDialog_ConfirmReward(Models.IRewardInfo reward, string content, System.Action onTapYES)
    {
        // The reward's name goes on its own line below the text.
        OpenDialog_YESNO(content + "\n" + Models.RewardInfo.GetRewardName(reward), onTapYES);
    }

    public static void OpenDialog_YESNO(string content, System.Action onTapYES = null, System.Action onTapNO = null)
    {
        GetInstance.YESNOController.OpenDialog(content, onTapYES, onTapNO);
    }

    public static void OpenDialog_YESNO(string title, string content, System.Action onTapYES, System.Action onTapNO = null)
    {
        // This overload sets the buttons to the localized YES and NO labels.
        GetInstance.YESNOController.OpenDialog(title, content, Localization.Get("Generic_Button_YES"), Localization.Get("Generic_Button_NO"), onTapYES, onTapNO);
    }

    public static void CloseDialog_YESNO()
    {
        GetInstance.YESNOController.Close();
    }

    /// <summary>
    /// Counted: the icon stays until every open has its close.
    /// </summary>
    public static void OpenDialog_LoadingIcon()
    {
        GetInstance.LoadingIconController.OpenDialog();
    }

    public static void CloseDialog_LoadingIcon()
    {
        GetInstance.LoadingIconController.Close();
    }

    public static void OpenDialog_Tips()
    {
        GetInstance.TipsController.OpenTips();
    }

    public static void CloseDialog_Tips()
    {
        GetInstance.TipsController.Close();
    }

    public static void OpenDialog_LoadingNetworkConnect(System.Action onTapCancel)
    {
        GetInstance.LoadingNetworkConnectController.Open(onTapCancel);
    }

    public static void CloseDialog_LoadingNetworkConnect()
    {
        GetInstance.LoadingNetworkConnectController.Close();
    }

    /// <summary>
    /// Counted like the loading icon: one open per running download.
    /// </summary>
    public static void OpenDialog_DownloadGauge()
    {
        GetInstance.DownloadGaugeController.Open();
    }

    public static void CloseDialog_DownloadGauge()
    {
        GetInstance.DownloadGaugeController.Close();
    }

    public static void OpenDialog_Agreement()
    {
        GetInstance.AgreementController.OpenDialog();
    }

    // Both are called by the dialog's own request: the dialog closes once that request has ended, so the request
    // still closes the loading icon and can run again.
    public static void CloseDialog_Stamina()
    {
        GetInstance.StartCoroutine(CloseWhenDone_IE(GetInstance.StaminaController, () => GetInstance.StaminaController.IsInProcess));
    }

    public static void CloseDialog_InventoryExpand()
    {
        GetInstance.StartCoroutine(CloseWhenDone_IE(GetInstance.InventoryExpandController, () => GetInstance.InventoryExpandController.IsInProcess));
    }

    /// <summary>
    /// This waits frame by frame; while busy stays true, the dialog stays open.
    /// </summary>
    static System.Collections.IEnumerator CloseWhenDone_IE(ADialog dialog, System.Func<bool> busy)
    {
        yield return new UnityEngine.WaitWhile(busy);
        dialog.Close();
    }

    public static void OpenDialog_WebView(string url, string title, bool isNews = false)
    {
        GetInstance.WebViewController.Open(url, title, isNews);
    }

    public static void OpenDialog_CardDetails(UICardEntry cardEntry)
    {
        GetInstance.CardDetailController.Open(cardEntry);
    }

    public static void OpenDialog_CardDetails(Models.PlayerCharacterModel characterModel)
    {
        GetInstance.CardDetailController.Open(characterModel);
    }

    public static void OpenDialog_CardDetails(Models.PlayerCharacterModel characterModel, bool playAnim, bool skipTransition)
    {
        GetInstance.CardDetailController.Open(characterModel, playAnim, skipTransition);
    }

    public static void CloseDialog_CardDetails()
    {
        GetInstance.CardDetailController.Close();
    }

    public static void OpenDialog_GadgetDetails(UIGadgetEntry gadgetEntry)
    {
        GetInstance.GadgetDetailController.Open(gadgetEntry);
    }

    public static void OpenDialog_GadgetDetails(Models.GadgetDataModel gadget, bool playAnim, bool skipTransition)
    {
        GetInstance.GadgetDetailController.Open(gadget, playAnim, skipTransition);
    }

    public static void OpenDialog_LoginBonus()
    {
        GetInstance.LoginBonusDialog.OpenDialog();
    }

    /// <summary>
    /// onFailed may be left null; a failure then only closes the dialog.
    /// </summary>
    public static void OpenDialog_Friend(Models.UserFriendModel friend, string content, System.Action onSuccess, System.Action onCancel, DialogFriendController.RequestType type, System.Action onFailed = null)
    {
        GetInstance.FriendDialog.OpenDialog(friend, content, onSuccess, onCancel, type, onFailed);
    }

    public static void OpenDialog_Shop()
    {
        GetInstance.ShopController.OpenDialog();
    }

    #endregion
}
