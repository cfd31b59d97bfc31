using System.Collections;

/// <summary>
/// The device's advertising id, sent with user/create and user/login. It keeps what the ad
/// service gives; this build has no ad service, so the id stays empty and nothing is awaited.
/// </summary>
public static class AdIDManager
{
    public static string AdID = string.Empty;

    public static IEnumerator WaitForAdID_IE()
    {
        yield break;
    }
}
