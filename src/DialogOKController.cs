using UnityEngine.UI;

public class DialogOKController : ADialog
{
    public Text Title;
    public Text Content;

    /// <summary>
    /// Kept only until Close, so a reused dialog never runs a previous caller's action.
    /// </summary>
    private System.Action OnTapOK;

    public void OpenDialog(string content, System.Action onTapOK, bool forceInFront)
    {
        Title.text = Localization.Get("Generic_Dialog_Title");
        Content.text = content;
        OnTapOK = onTapOK;

        Open(forceInFront);
    }

    public override void Close()
    {
        base.Close();
        OnTapOK = null;
    }

    /// <summary>
    /// Closes first, so the action may open another dialog.
    /// </summary>
    public void OnTap_OK()
    {
        System.Action onTapOK = OnTapOK;
        Close();
        if (onTapOK != null)
        {
            onTapOK();
        }
    }

    public override void OnEscape()
    {
        OnTap_OK();
    }
}
