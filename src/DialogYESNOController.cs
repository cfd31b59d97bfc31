/*
 * Generic yes/no dialog that stores one callback per answer and invokes it after closing. The
 * shorter OpenDialog overloads fill in the localized default title and button labels and a
 * forceInFront of false before calling the full overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogYESNOController : ADialog 
{
    public enum Results
    {
        None,
        YES,
        NO,
    }
    public Text Title;
    public Text Content;
    public Button YESButton;
    public Button NOButton;
    public Text YESButtonText;
    public Text NOButtonText;

    private System.Action OnTapYES, OnTapNO;

    public Results LastResult
    {
        get;
        private set;
    }
    
    public void OpenDialog(string content, System.Action onTapYES, System.Action onTapNO)
    {
        OpenDialog(content, Localization.Get("Generic_Button_YES"), Localization.Get("Generic_Button_NO"), onTapYES, onTapNO);
    }
    public void OpenDialog(string content, string buttonYESText, string buttonNOText, System.Action onTapYES, System.Action onTapNO)
    {
        OpenDialog(Localization.Get("Generic_Dialog_Title"), content, buttonYESText, buttonNOText, onTapYES, onTapNO, false);
    }
    public void OpenDialog(string title, string content, string buttonYESText, string buttonNOText, System.Action onTapYES, System.Action onTapNO)
    {
        OpenDialog(title, content, buttonYESText, buttonNOText, onTapYES, onTapNO, false);
    }
    /// <summary>
    /// Resets LastResult so readers see None until an answer is given; button label fields left
    /// null are skipped.
    /// </summary>
    public void OpenDialog(string title, string content, string buttonYESText, string buttonNOText, System.Action onTapYES, System.Action onTapNO, bool forceInFront)
    {
        LastResult = Results.None;
        Title.text = title;
        Content.text = content;

        if(YESButtonText != null)
        {
            YESButtonText.text = buttonYESText;
        }
        if(NOButtonText != null)
        {
            NOButtonText.text = buttonNOText;
        }
        OnTapYES = onTapYES;
        OnTapNO = onTapNO;

        Open(forceInFront);
    }
    public override void Close()
    {
        // The answer's callback runs after this, so it can open this dialog again.
        base.Close();
        OnTapYES = null;
        OnTapNO = null;
    }
    /// <summary>
    /// The callback is copied before Close, which clears the stored callbacks. LastResult is set
    /// first so code running on close or in the callback sees the answer.
    /// </summary>
    public void OnTap_YES()
    {
        LastResult = Results.YES;
        System.Action onTap = OnTapYES;
        Close();
        if (onTap != null)
        {
            onTap();
        }
    }
    public void OnTap_NO()
    {
        LastResult = Results.NO;
        System.Action onTap = OnTapNO;
        Close();
        if (onTap != null)
        {
            onTap();
        }
    }
    /// <summary>
    /// Escape counts as NO and runs the NO callback.
    /// </summary>
    public override void OnEscape()
    {
        OnTap_NO();
    }
	
}
