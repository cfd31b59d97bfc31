/*
 * Confirmation dialog that enlarges the card inventory by InventoryExpandStep slots. On enable it
 * shows the current size and the size after purchase, and subscribes its result handler to the
 * required APIGenericController; it unsubscribes on disable. Pressing yes checks
 * CanExpandInventory. DoRequest_IE then shows the loading icon, waits a frame and passes NO_ERROR
 * straight to the result handler. That handler raises the stored size, closes the dialog and shows
 * a success message, while IsInProcess blocks repeat presses.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(APIGenericController))]
public class DialogInventoryExpandController : ADialog
{
    private APIGenericController APIController;

    /// <summary>
    /// Each purchase adds five slots.
    /// </summary>
    private const int InventoryExpandStep = 5;

    public Text TitleText;

    public Text ConsumeText;

    public Text CurrentInventoryCount;

    public Text ResultInventoryCount;

    public bool IsInProcess { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        this.APIController = base.GetComponent<APIGenericController>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.RefreshValues();
        // Removal in OnDisable works with a new delegate because delegates with the same target
        // and method compare equal.
        this.APIController.OnReceivedApiResult += new System.Action<ApiConstants.RequestErrors, System.Collections.Hashtable>(this.APIController_OnReceivedApiResult);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (this.APIController != null)
        {
            this.APIController.OnReceivedApiResult -= new System.Action<ApiConstants.RequestErrors, System.Collections.Hashtable>(this.APIController_OnReceivedApiResult);
        }
    }

    private void RefreshValues()
    {
        string title = Localization.Get("InventoryShop_Title");
        // The consumed amount in the text is fixed at 1.
        string consumeText = string.Format(Localization.Get("InventoryShop_Text"), 1);
        this.TitleText.text = title;
        this.ConsumeText.text = consumeText;

        this.CurrentInventoryCount.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize().ToString();

        // At the expansion limit the result equals the current size: 100 stays 100, otherwise 100
        // becomes 105.
        int resultSize = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize();
        if (MonoSingleton<WebModelData>.GetInstance.UserInfos.CanExpandInventory())
        {
            resultSize += InventoryExpandStep;
        }

        this.ResultInventoryCount.text = resultSize.ToString();
    }

    public void OnClick_YES()
    {
        // Presses are ignored while a request is running.
        if (!this.IsInProcess)
        {
            if (MonoSingleton<WebModelData>.GetInstance.UserInfos.CanExpandInventory())
            {
                this.StartCoroutine(this.DoRequest_IE());
            }
            else
            {
                // At the limit an OK dialog explains why and closes itself when tapped.
                string text = Localization.Get("ERROR_MSG_EXPAND_INVENTORY_LIMIT_REACHED");
                DialogManager.OpenDialog_OK(text, delegate ()
                {
                    DialogManager.CloseDialog_OK();
                });
            }
        }
    }

    public void OnClick_NO()
    {
        this.Close();
    }

    private System.Collections.IEnumerator DoRequest_IE()
    {
        this.IsInProcess = true;
        DialogManager.OpenDialog_LoadingIcon();
        // Waits one frame so the loading icon can appear before the result is applied.
        yield return null;
        this.APIController_OnReceivedApiResult(ApiConstants.RequestErrors.NO_ERROR, null);
        DialogManager.CloseDialog_LoadingIcon();
        this.IsInProcess = false;
        yield break;
    }

    private void APIController_OnReceivedApiResult(ApiConstants.RequestErrors errorCode, System.Collections.Hashtable data)
    {
        if (errorCode == ApiConstants.RequestErrors.NO_ERROR)
        {
            // Only NO_ERROR changes anything; any other code is ignored with no message.
            MonoSingleton<WebModelData>.GetInstance.UserInfos.SetInventorySize(MonoSingleton<WebModelData>.GetInstance.UserInfos.GetCardInventorySize() + InventoryExpandStep);
            DialogManager.CloseDialog_InventoryExpand();
            DialogManager.OpenDialog_OK(Localization.Get("InventoryShop_Success"), null);
        }
    }
}
