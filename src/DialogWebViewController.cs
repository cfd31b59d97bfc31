/*
 * Dialog that shows a web page or an HTML string in a UniWebView placed over the dialog's area.
 * Each URL gets its own UniWebView component, created on first use and kept in WebViews for reuse;
 * HTML strings all share one view under a fixed local URL. loadURL binds the chosen view as
 * CurrentWebView with load and key handlers, and Close stops, hides and unbinds it. Insets come
 * from the inset constants, the main camera's viewport padding and the app's zoom factor.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogWebViewController : ADialog
{
    public enum Styles
    {
        None,
        News
    }

    private UniWebView CurrentWebView;

    public const float WebViewWidthInset = 0.05f;
    public const float WebViewTopInset = 0.22f;
    public const float WebViewBottomInset = 0.18f;

    public GameObject _dialog_bg;

    private float WidthInset;
    private float TopInset;
    private float BottomInset;

    public bool IsDisplayed
    {
        get;
        private set;
    }

    public Text TitleText;

    public static string DefaultURL
    {
        get;
        private set;
    }
    public static string DefaultTitle
    {
        get;
        private set;
    }

    public Dictionary<string, UniWebView> WebViews = new Dictionary<string, UniWebView>();

    private int android_BACK = 4;





    public static void Open_SCT()
    {
        DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_SPECIFIED_COMMERCIAL_TRANSACTIONS, Localization.Get("WebView_Title_Contract"), false);
    }

    public void Open(string URL,  string title, bool isNews)
    {
        Open(URL, true, title, isNews? Styles.News: Styles.None);
    }

    public void OpenHTMLString(string htmlString, string title, bool isNews)
    {
        Open(htmlString, false, title, isNews? Styles.News: Styles.None);
    }

    /// <summary>
    /// In News style the title stays empty and the background object is shown; in other styles the
    /// title is shown and the background hidden.
    /// </summary>
    public void Open(string URL, bool isURL, string title, Styles style)
    {
        TitleText.text = string.Empty; // SET first , because right text set after this function
        if(style != Styles.News)
        {
            TitleText.text = title;
        }

        // setup bg
        BorderSettings(style == Styles.News);
        
        loadURL(URL,isURL);
        Open(); 
    }
    void BorderSettings(bool isNews)
    {
        _dialog_bg.SetActive(isNews) ;
    }
    /// <summary>
    /// Views start with the native back button off and without auto-show: display waits for
    /// OnLoadComplete, and the back key is handled through OnReceivedKeyCode.
    /// </summary>
    UniWebView AddNewWebView(string URL)
    {
        if (WebViews.ContainsKey(URL))
        {
            return WebViews[URL];
        }

        UniWebView view = gameObject.AddComponent<UniWebView>();
        view.ForceInitialize();
        view.backButtonEnable = false;
        view.url = URL;
        view.SetShowSpinnerWhenLoading(true);
        view.autoShowWhenLoadComplete = false;
        view.InsetsForScreenOreitation += InsetsForScreenOrientation;

        WebViews.Add(URL, view);

        return view;
    }

    #region EventHandler
    /// <summary>
    /// Only keys from the bound view count; Escape or the back key code closes the dialog.
    /// </summary>
    private void OnReceivedKeyCode(UniWebView webView, int keyCode)
    {
        if (webView != null && webView == CurrentWebView)
        {
            if (keyCode == (int)KeyCode.Escape || keyCode == android_BACK)
            {
                Close();
            }
        }
    }
    #endregion

    UniWebView GetWebViewForURL(string URL)
    {
        UniWebView view = null;
        if (!WebViews.TryGetValue(URL, out view))
        {
            view = AddNewWebView(URL);
        }
        return view;
    }
    bool ShouldClearCache(string URL)
    {
        if(URL == GameConfig.URLs.URL_NEWS){ return true; }
        return false;
    }
    /// <summary>
    /// An HTML string arrives in place of the URL and is swapped for a placeholder address. Every
    /// HTML string therefore reuses that one cached view, and its cache and cookies are cleared
    /// before each load, as for the news URL.
    /// </summary>
    public void loadURL(string URL, bool isURL)
    {
        string htmlString = string.Empty;
        if (!isURL)
        {
            htmlString = URL;
            URL = "http://127.0.0.1/localURL";
        }
        
        // While a view is still bound, nothing loads until Close clears CurrentWebView.
        if (CurrentWebView != null)
        {
            return;
        }
        // Copied before the view is shown, since the insets callback reads these fields.
        WidthInset = WebViewWidthInset;
        TopInset = WebViewTopInset;
        BottomInset = WebViewBottomInset;

		IsDisplayed = true;

        bool needs_cache_reset = ShouldClearCache(URL) || !isURL;

        CurrentWebView = GetWebViewForURL(URL);
        if (CurrentWebView != null)
        {
            if (needs_cache_reset)
            {
                CurrentWebView.CleanCache();
                CurrentWebView.CleanCookie();
            }

            CurrentWebView.enabled = true;
            // Handlers are added on each load and removed in Close, so a load followed by a close
            // leaves no subscription behind.
            CurrentWebView.OnLoadComplete += OnLoadComplete;
            CurrentWebView.OnReceivedKeyCode += OnReceivedKeyCode;

            CurrentWebView.SetShowSpinnerWhenLoading(true);
            CurrentWebView.Show();

            if (isURL)
            {
                CurrentWebView.Load();    
            }
            else
            {
                CurrentWebView.LoadHTMLString(htmlString, GameConfig.ImageURL);
            }
        }
    }

    /// <summary>
    /// Loads that finish after the dialog stopped being displayed are ignored; failed loads hide
    /// the view and log the error.
    /// </summary>
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if(!IsDisplayed){ return; }

        if (success)
        {
            webView.Show();
        }
        else
        {
            webView.Hide();
            Debug.LogError("Something wrong in web view loading: " + errorMessage);
        }
    }


    public override void Close()
    {
        IsDisplayed = false;
        if (CurrentWebView != null)
        {
            CurrentWebView.Stop();
            CurrentWebView.Hide();
            CurrentWebView.enabled = false;
            CurrentWebView.OnReceivedKeyCode -= OnReceivedKeyCode;
            CurrentWebView.OnLoadComplete -= OnLoadComplete;
            CurrentWebView = null;
        }
        base.Close();
    }

    #region Button Callback
    public void OnTapCLOSE()
    {
        Close();
    }
    #endregion


    /// <summary>
    /// Each edge is a fraction of the screen size scaled by zoom: the inset plus half the screen
    /// area outside the camera viewport. With a 1000x2000 screen, zoom 1, viewport width 0.8 and
    /// height 1: left and right are 1000*(0.05+0.1)=150, top is 2000*0.22=440 and bottom is
    /// 2000*0.18=360.
    /// </summary>
    private UniWebViewEdgeInsets InsetsForScreenOrientation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // Verticals,  ratio of vertical padding against (padding + screen height + padding).

        Rect viewportRect = Camera.main.rect;

        float hPadding = (1f - viewportRect.width) / 2f;
        float vPadding = (1f - viewportRect.height) / 2f;

        float zoomFactor = ApplicationManager.AppliedZoomFactor;
        int left = (int)(UniWebViewHelper.screenWidth * zoomFactor * (WidthInset + hPadding));
        int top = (int)(UniWebViewHelper.screenHeight * zoomFactor * (TopInset + vPadding));
        int bottom = (int)(UniWebViewHelper.screenHeight * zoomFactor * (BottomInset + vPadding));
        int right = (int)(UniWebViewHelper.screenWidth * zoomFactor * (WidthInset + hPadding));


        return new UniWebViewEdgeInsets(top, left, bottom, right);
    }

}
