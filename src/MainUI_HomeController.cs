using UnityEngine;

/// <summary>
/// The Home menu: the home background and the leader of the current deck as the home model, and
/// the news that opens by itself.
/// </summary>
public class MainUI_HomeController : AUIMenuEventListener
{
    public Transform ModelHolder;

    private int modelInstanceID = -1;

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        SimpleSingleton<MainSceneBGController>.GetInstance.SetDefaultBG();
        Models.UserDeck deck = MonoSingleton<WebModelData>.GetInstance.UserInfos.CurrentDeck;
        if (deck != null && deck.IsValid())
        {
            modelInstanceID = SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.LoadModel(ModelHolder, deck.DeckCharacters[0].MainCard.model_id);
        }
    }

    public override void OnMenuDeactivate()
    {
        base.OnMenuDeactivate();
        SimpleSingleton<MainSceneAccessoryController>.GetInstance.ModelLoader.UnloadModel(modelInstanceID);
        modelInstanceID = -1;
    }

    /// <summary>
    /// Shows the news page of that id and marks it read (PlayerPrefsHelper's read-news key), so it
    /// opens by itself only once.
    /// </summary>
    public void OpenNotification(int newsID)
    {
        DialogManager.OpenDialog_WebView(string.Format("{0}/{1}", GameConfig.URLs.URL_NEWS, newsID), Localization.Get("WebView_Title_News"), true);
        PlayerPrefsHelper.SetBoolValue(string.Format("key_read_news_{0}", newsID), true);
    }
}
