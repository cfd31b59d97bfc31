/// <summary>
/// The device's status bar. It is a platform feature, so only its requested state is kept.
/// </summary>
public static class StatusBarManager
{
    public static bool IsShown { get; private set; }

    public static void Show(bool show)
    {
        IsShown = show;
    }
}
