/*
 * Non-escapable connection dialog that keeps one cancel callback while open; cancel runs it, then
 * closes, and Close clears it so it cannot fire later.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogLoading_NetworkConnect : ADialog
{
    public Text NetworkStatus;

    private System.Action OnTapCancel;

    public override bool IsEscapable
    {
        get
        {
            return false;
        }
    }

    private void Update()
    {
    }

    public void Open(System.Action onTapCancel)
    {
        base.Open();
        this.OnTapCancel = onTapCancel;
    }

    public override void Close()
    {
        base.Close();
        this.OnTapCancel = null;
    }

    public void OnTap_Cancel()
    {
        if (this.OnTapCancel != null)
        {
            this.OnTapCancel();
        }
        this.Close();
    }
}
