/*
 * Login bonus dialog that shows panels in a chain: each pending campaign bonus, then the comeback
 * panel when comeback_rank is nonzero, then the normal total and continuous login panels.
 * OpenDialog picks the first applicable panel from the login data and opens the dialog.
 * OnTap_Button moves along the chain using currentDialogType and the tmpBonusInfo queue, and
 * closes from the normal panel. Closing opens the present menu when presents are waiting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogLoginBonusController : ADialog
{
    public enum DialogType
    {
        Nomal,
        ComeBack,
        Campaign
    }

    [SerializeField]
    private LoginBonusNomalContainer totalLogin;

    [SerializeField]
    private LoginBonusNomalContainer continueLogin;

    [SerializeField]
    private LoginBonusComebackContainer comebackLogin;

    [SerializeField]
    private LoginBonusCampaignContainer campaignLogin;

    [SerializeField]
    private GameObject nomalLoginParent;

    [SerializeField]
    private GameObject comebackLoginParent;

    [SerializeField]
    private GameObject campaignLoginParent;

    [SerializeField]
    private RawImage NormalLoginTexture;

    [SerializeField]
    private RawImage ComebackLoginTexture;

    [SerializeField]
    private RawImage campainLoginTexture;

    /// <summary>
    /// Panel currently shown; OnTap_Button uses it to choose the next one.
    /// </summary>
    private DialogLoginBonusController.DialogType currentDialogType = DialogLoginBonusController.DialogType.Campaign;

    /// <summary>
    /// Campaign bonuses not yet shown. OpenDialog_Campaign removes them from the front.
    /// </summary>
    private List<Models.UserEventBonusInfo> tmpBonusInfo = new List<Models.UserEventBonusInfo>();

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OpenDialog()
    {
        // Campaign takes priority, then comeback, then normal. The list is copied, so removing
        // shown entries leaves the login data untouched.
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.event_bonus != null && MonoSingleton<WebModelData>.GetInstance.UserInfos.login.event_bonus.Count > 0)
        {
            this.tmpBonusInfo = new List<Models.UserEventBonusInfo>(MonoSingleton<WebModelData>.GetInstance.UserInfos.login.event_bonus);
            this.OpenDialog_Campaign();
        }
        else if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank != 0)
        {
            this.OpenDialog_ComeBack();
        }
        else
        {
            this.OpenDialog_Nomal();
        }
        base.Open();
    }

    /// <summary>
    /// Returns with nothing changed if either normal container is unassigned.
    /// </summary>
    private void OpenDialog_Nomal()
    {
        if (this.totalLogin == null)
        {
            return;
        }
        if (this.continueLogin == null)
        {
            return;
        }
        this.currentDialogType = DialogLoginBonusController.DialogType.Nomal;
        AssetLoader.LoadToRawImage(this.NormalLoginTexture, "Textures/CampaignLogin/login_title_normal");
        this.nomalLoginParent.SetActive(true);
        this.comebackLoginParent.SetActive(false);
        this.campaignLoginParent.SetActive(false);
        this.totalLogin.Initialize();
        this.continueLogin.Initialize();
        this.totalLogin.ActivateContainer(null);
        this.continueLogin.ActivateContainer(null);
        // Voice type 3 is played for the main card of the first support deck slot, which therefore
        // must exist.
        int characterID = MonoSingleton<WebModelData>.GetInstance.UserInfos.SupportDeck.DeckCharacters[0].MainCard.Card.character_id;
        UISoundHelper.VoicePlay(characterID, 3);
    }

    private void OpenDialog_ComeBack()
    {
        this.currentDialogType = DialogLoginBonusController.DialogType.ComeBack;
        AssetLoader.LoadToRawImage(this.ComebackLoginTexture, "Textures/CampaignLogin/login_title_comeback");
        this.comebackLoginParent.SetActive(true);
        this.nomalLoginParent.SetActive(false);
        this.campaignLoginParent.SetActive(false);
        this.comebackLogin.Initialize();
        this.comebackLogin.ActivateContainer(null);
    }

    /// <summary>
    /// Shows the front bonus and removes it, so each call advances the queue by one; an empty queue
    /// returns with nothing changed. The texture uses that bonus's event ID: event 12 loads
    /// Textures/CampaignLogin/CampaignLogin_12.
    /// </summary>
    private void OpenDialog_Campaign()
    {
        if (this.tmpBonusInfo.Count == 0)
        {
            return;
        }
        string texturePath = string.Format("Textures/CampaignLogin/CampaignLogin_{0}", MonoSingleton<WebModelData>.GetInstance.MasterData.LoginBonuses.GetEventIDFromBonusID(this.tmpBonusInfo[0].id));
        AssetLoader.LoadToRawImage(this.campainLoginTexture, texturePath);
        this.currentDialogType = DialogLoginBonusController.DialogType.Campaign;
        this.campaignLoginParent.SetActive(true);
        this.comebackLoginParent.SetActive(false);
        this.nomalLoginParent.SetActive(false);
        this.campaignLogin.bonusInfo = this.tmpBonusInfo[0];
        this.campaignLogin.Initialize();
        this.tmpBonusInfo.Remove(this.tmpBonusInfo[0]);
    }

    private void RefreshDialog_Campaign()
    {
        this.campaignLogin.Refresh();
    }

    /// <summary>
    /// For campaign, the container is refreshed before the next bonus replaces its data.
    /// </summary>
    private void SwitchWindow(DialogLoginBonusController.DialogType type)
    {
        if (type == DialogLoginBonusController.DialogType.Campaign)
        {
            this.RefreshDialog_Campaign();
            this.OpenDialog_Campaign();
            return;
        }
        if (type == DialogLoginBonusController.DialogType.ComeBack)
        {
            this.OpenDialog_ComeBack();
            return;
        }
        if (type == DialogLoginBonusController.DialogType.Nomal)
        {
            this.OpenDialog_Nomal();
            return;
        }
    }

    /// <summary>
    /// After the base close, hands over to the present menu whenever present.total is above zero.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.present.total > 0)
        {
            MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Present);
        }
    }

    /// <summary>
    /// Trace with two campaign bonuses and comeback_rank 1: OpenDialog shows bonus 1 and leaves one
    /// queued. Taps then show bonus 2, then comeback (queue empty), then normal, and the last tap
    /// closes.
    /// </summary>
    public void OnTap_Button()
    {
        DialogLoginBonusController.DialogType dialogType = this.currentDialogType;
        if (dialogType == DialogLoginBonusController.DialogType.Campaign)
        {
            if (this.tmpBonusInfo.Count != 0)
            {
                this.SwitchWindow(DialogLoginBonusController.DialogType.Campaign);
            }
            else if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.comeback_rank != 0)
            {
                this.SwitchWindow(DialogLoginBonusController.DialogType.ComeBack);
            }
            else
            {
                this.SwitchWindow(DialogLoginBonusController.DialogType.Nomal);
            }
        }
        else if (dialogType == DialogLoginBonusController.DialogType.ComeBack)
        {
            this.SwitchWindow(DialogLoginBonusController.DialogType.Nomal);
        }
        else if (dialogType == DialogLoginBonusController.DialogType.Nomal)
        {
            this.Close();
        }
    }
}
