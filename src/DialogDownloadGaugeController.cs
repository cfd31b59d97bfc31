/// <summary>
/// Download progress dialog shared by the running downloads; it stays open until every Open has
/// its Close.
/// </summary>
public class DialogDownloadGaugeController : ADialog
{
    public UIGauge Gauge;

    public int OpenCount { get; private set; }

    public override bool IsEscapable
    {
        get
        {
            return false;
        }
    }

    public override void Open()
    {
        if (OpenCount == 0)
        {
            base.Open();
            SetValue(0f);
        }
        OpenCount++;
    }

    public override void Close()
    {
        OpenCount = UnityEngine.Mathf.Max(0, OpenCount - 1);
        if (OpenCount == 0)
        {
            base.Close();
        }
    }

    public void ForceClose()
    {
        OpenCount = 0;
        Close();
    }

    public void SetValue(float value)
    {
        Gauge.SetValue(value);
    }
}
