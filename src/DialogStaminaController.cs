/*
 * Dialog that offers to restore the player's stamina through a shop purchase request. Open(mode)
 * stores the mode, and when the dialog is enabled it fills its texts from that mode and the cached
 * user info, then subscribes to the attached APIGenericController's result event; disabling
 * unsubscribes. Pressing YES sends the request from a coroutine guarded by IsInProcess. A
 * successful result updates cached items and stamina, closes this dialog, refreshes the main
 * user-info display and shows a success message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Models;

/// <summary>
/// Awake looks up the APIGenericController on the same GameObject, so the attribute keeps one
/// present.
/// </summary>
[RequireComponent(typeof(APIGenericController))]
public class DialogStaminaController : ADialog
{
    private APIGenericController APIController;

    public Text TitleText;
    public Text ConsumeText;
    public Text CurrentStaminaCount;
    public Text ResultStaminaCount;


    public enum StaminaMode
    {
        StaminaRecovery,
        StaminaInsufficient,
    }
    public StaminaMode CurrentMode
    {
        get;
        private set;
    }

    public bool IsInProcess
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();

        APIController = GetComponent<APIGenericController>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshValues();
        APIController.OnReceivedApiResult += APIController_OnReceivedApiResult;
    }


    protected override void OnDisable()
    {
        base.OnDisable();
        if (APIController != null)
        {
            APIController.OnReceivedApiResult -= APIController_OnReceivedApiResult;
        }
    }
    #region Dialog Process

    /// <summary>
    /// The mode is set before Open so the texts refreshed when the dialog is enabled use it.
    /// </summary>
    public void Open(StaminaMode mode)
    {
        CurrentMode = mode;
        Open();
    }

    private string getTitleTextLocKeyFromMode(StaminaMode consumeMode)
    {
        switch (consumeMode)
        {
            case StaminaMode.StaminaRecovery:
                return "StaminaShop_Title_StaminaRecovery";
            case StaminaMode.StaminaInsufficient:
                return "StaminaShop_Title_StaminaInsufficent";
        }
        return string.Empty;
    }
    private string getTextLocKeyFromMode(StaminaMode consumeMode)
    {
        switch (consumeMode)
        {
            case StaminaMode.StaminaRecovery:
                return "StaminaShop_Text_StaminaRecovery";
            case StaminaMode.StaminaInsufficient:
                return "StaminaShop_Text_StaminaInsufficent";
        }
        return string.Empty;
    }
    /// <summary>
    /// Both modes, and any other value, give a price of 1; the price only fills the placeholder in
    /// the consume text.
    /// </summary>
    private int getPriceFromMode(StaminaMode consumeMode)
    {
        switch (consumeMode)
        {
            case StaminaMode.StaminaRecovery:
                return 1;
            case StaminaMode.StaminaInsufficient:
                return 1;
        }
        return 1;
    }
    #endregion

    public void RefreshValues()
    {
        RefreshValues(CurrentMode);
    }

    /// <summary>
    /// The consume text is a localized format string whose {0} receives the price, so a format
    /// containing {0} shows 1 in its place. The two count fields show current stamina and max
    /// stamina.
    /// </summary>
    private void RefreshValues(StaminaMode consumeMode)
    {

        string titleTextLoc = Localization.Get(getTitleTextLocKeyFromMode(consumeMode));
        string textLoc = string.Format(Localization.Get(getTextLocKeyFromMode(consumeMode)), getPriceFromMode(consumeMode));

        TitleText.text = titleTextLoc;
        ConsumeText.text = textLoc;
        CurrentStaminaCount.text = WebModelData.GetInstance.UserInfos.stamina.ToString();
        ResultStaminaCount.text = WebModelData.GetInstance.UserInfos.max_stamina.ToString();

    }

    /// <summary>
    /// Ignored while a request is running. When stamina is already full no request is sent; a
    /// warning sound plays and an OK dialog explains why, closing itself on tap.
    /// </summary>
    public void OnClick_YES()
    {
        if (IsInProcess) return;
        if (!WebModelData.GetInstance.UserInfos.IsStaminaFull())
        {
            SoundManager.PlayCommonSE(Constants.UISEType.Validate);
            StartCoroutine(DoRequest_IE());
        }
        else
        {
            SoundManager.PlayCommonSE(Constants.UISEType.Warning);
            string contentLoc = Localization.Get("ERROR_MSG_STAMINA_ALREADY_FULL");
            DialogManager.OpenDialog_OK(contentLoc,() => { DialogManager.CloseDialog_OK(); });
        }
    }

    public void OnClick_NO()
    {
        Close();
    }

    /// <summary>
    /// The result is handled by the OnReceivedApiResult handler, not here; this coroutine only
    /// holds IsInProcess and the loading icon until LaunchRequest's yield finishes.
    /// </summary>
    private IEnumerator DoRequest_IE()
    {
        IsInProcess = true;
        DialogManager.OpenDialog_LoadingIcon();
        string apiURL = "shop/buy";
        Hashtable data = new Hashtable();
        data.Add("shop_id", 1);
        data.Add("num", 1);
        yield return APIController.LaunchRequest(apiURL, data);
        DialogManager.CloseDialog_LoadingIcon();
        IsInProcess = false;
    }
    /// <summary>
    /// Only NO_ERROR is acted on; any other error code leaves the dialog open with its values
    /// unchanged.
    /// </summary>
    void APIController_OnReceivedApiResult(ApiConstants.RequestErrors errorCode, System.Collections.Hashtable data)
    {
        if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
        {
            // update user info 
            UpdateUserInfo(data);

            //close dialog              
            DialogManager.CloseDialog_Stamina();
            // fresh ui
            MainUI_UserInfoController.Refresh();

            string successMsg = Localization.Get("StaminaShop_Success");
            DialogManager.OpenDialog_OK(successMsg, null);
        }
    }
    /// <summary>
    /// Parses the response and writes each returned item's count into the cached user info, keyed
    /// by its id cast to the item enum. Stamina is stored clamped to max: with max 50 and a
    /// returned 60, 50 is stored. The stamina timestamp is copied as is.
    /// </summary>
    private void UpdateUserInfo(System.Collections.Hashtable data)
    {
        Shop_BuyItemResponseModel model = new Shop_BuyItemResponseModel();
        model.LoadData(data);

        foreach (UserItemInfo buyitem in model.item)
        {
            // user item check
            WebModelData.GetInstance.UserInfos.SetItemCount((MasterData_Item.Items)buyitem.id, buyitem.num);
        }
        // stamina
        if (WebModelData.GetInstance.UserInfos.max_stamina < model.stamina)
        {
            model.stamina = WebModelData.GetInstance.UserInfos.max_stamina;
        }
        WebModelData.GetInstance.UserInfos.SetStamina((int)model.stamina);
        // ts
        WebModelData.GetInstance.UserInfos.stamina_ts = model.stamina_ts;
    }

    /// <summary>
    /// Escape acts like NO and closes the dialog.
    /// </summary>
    public override void OnEscape()
    {
        OnClick_NO();
    }
}
