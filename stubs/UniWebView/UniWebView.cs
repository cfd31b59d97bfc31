// Stand-in for UniWebView (a web view renderer): records the URL or HTML it is given and reports the load complete next frame.
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape
}

public struct UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}

public static class UniWebViewHelper
{
    public static int screenWidth
    {
        get { return Screen.width; }
    }

    public static int screenHeight
    {
        get { return Screen.height; }
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedKeyCodeDelegate(UniWebView webView, int keyCode);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event LoadCompleteDelegate OnLoadComplete;
#pragma warning disable CS0067 // kept for the callers; no page sends keys and no screen turns
    public event ReceivedKeyCodeDelegate OnReceivedKeyCode;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;
#pragma warning restore CS0067

    public string url;
    public bool backButtonEnable = true;
    public bool autoShowWhenLoadComplete;

    // What was loaded last: the URL, or the HTML string and its base URL.
    public string LoadedURL { get; private set; }
    public string LoadedHTML { get; private set; }
    public string LoadedBaseURL { get; private set; }
    public bool IsShowing { get; private set; }

    private int loadFrame = -1;

    /// <summary>
    /// These four calls do nothing here; in UniWebView they act on the native web view.
    /// </summary>
    public void ForceInitialize() { }
    public void SetShowSpinnerWhenLoading(bool show) { }
    public void CleanCache() { }
    public void CleanCookie() { }
    public void Stop() { loadFrame = -1; }
    public void Show() { IsShowing = true; }
    public void Hide() { IsShowing = false; }

    public void Load()
    {
        LoadedURL = url;
        LoadedHTML = null;
        loadFrame = Time.frameCount;
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        LoadedURL = null;
        LoadedHTML = htmlString;
        LoadedBaseURL = baseUrl;
        loadFrame = Time.frameCount;
    }

    private void Update()
    {
        if (loadFrame >= 0 && Time.frameCount > loadFrame)
        {
            loadFrame = -1;
            if (autoShowWhenLoadComplete)
            {
                Show();
            }
            if (OnLoadComplete != null)
            {
                // Every load reports success one frame later with nothing fetched; UniWebView
                // reports after the page has loaded or failed.
                OnLoadComplete(this, true, null);
            }
        }
    }
}
