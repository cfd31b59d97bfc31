/// <summary>
/// How asset bundles are fetched: from the bundle URI the server gave, served plain (not
/// encrypted).
/// </summary>
public static class AssetBundleSettings
{
    public const bool UseAssetBundles = true;

    public const bool UseEncryption = false;

    public static string GetAssetBundleURL()
    {
        return GameConfig.BundleURI;
    }
}
