using UnityEngine.UI;

/// <summary>
/// The terms of use a new player accepts before the account is created. LastResult tells the
/// answer once the dialog is closed; closing it any other way leaves None.
/// </summary>
public class DialogAgreementController : ADialog
{
    public Text Title;
    public Text Content;

    public DialogYESNOController.Results LastResult { get; private set; }

    public void OpenDialog()
    {
        LastResult = DialogYESNOController.Results.None;
        Title.text = Localization.Get("Dialog_Agreement_Title");
        Content.text = Localization.Get("Dialog_Agreement_Message");
        Open();
    }

    public void OnTap_YES()
    {
        LastResult = DialogYESNOController.Results.YES;
        Close();
    }

    public void OnTap_NO()
    {
        LastResult = DialogYESNOController.Results.NO;
        Close();
    }
}
