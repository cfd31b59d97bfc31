using Models;

/// <summary>
/// Where this run reaches the server: the addresses of this version's init JSON entry, set by
/// SetConfig, and the asset bundle URI from the platform text file. ResetConfig clears them
/// before each version check.
/// </summary>
public static class GameConfig
{
	public enum EnvTypes
	{
		Development,
		Staging,
		Review,
		Production
	}

	/// <summary>
	/// The store page opened when this version is no longer served.
	/// </summary>
	public const string AppMarketURL = "market://details?id=com.example.cardgame";

	private static string webURL;

	public static string ApiURL { get; private set; }

	public static string MasterDataURL { get; private set; }

	public static string ImageURL { get; private set; }

	public static string PhotonURL { get; private set; }

	public static string BundleURI { get; private set; }

	public static TopBannerModel TopBannerData { get; private set; }

	/// <summary>
	/// The rates page of a gacha; {0} is the gacha id.
	/// </summary>
	public static string GachaID_URL
	{
		get { return webURL + "gacha/{0}"; }
	}

	/// <summary>
	/// The rules page of an event; {0} is the event id.
	/// </summary>
	public static string EventRule_URL
	{
		get { return webURL + "event/{0}"; }
	}

	public static string URL_TOP_BANNER_DATA
	{
		get { return webURL + "top_banner.json"; }
	}

	/// <summary>
	/// The web pages opened in the web view.
	/// </summary>
	public static class URLs
	{
		public static string URL_NEWS
		{
			get { return webURL + "news"; }
		}

		public static string URL_CARDCOLLECTION_HELP
		{
			get { return webURL + "help/cardcollection"; }
		}

		public static string URL_DECK_HELP
		{
			get { return webURL + "help/deck"; }
		}

		public static string URL_SPECIFIED_COMMERCIAL_TRANSACTIONS
		{
			get { return webURL + "sct"; }
		}
	}

	public static void ResetConfig()
	{
		webURL = null;
		ApiURL = null;
		MasterDataURL = null;
		ImageURL = null;
		PhotonURL = null;
		BundleURI = null;
	}

	/// <summary>
	/// Takes the server addresses from the version entry, which becomes the current version info.
	/// </summary>
	public static void SetConfig(VersionModel version)
	{
		MonoSingleton<WebModelData>.GetInstance.CurrentVersionInfo = version;
		webURL = version.web_url;
		ApiURL = version.api_url;
		MasterDataURL = version.master_url;
		ImageURL = version.image_url;
		PhotonURL = version.photon_url;
	}

	public static void SetBundleURI(string uri)
	{
		BundleURI = uri.Trim();
	}

	public static void SetTopBannerData(TopBannerModel topBanner)
	{
		TopBannerData = topBanner;
	}
}
