using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets shipped with the game (Resources), keeping the requests until ClearAssets.
/// </summary>
public static class ResourceLoader
{
    private static readonly List<ResourceRequest> requests = new List<ResourceRequest>();

    public static ResourceRequest LoadAssetAsync<T>(string path) where T : Object
    {
        ResourceRequest request = Resources.LoadAsync<T>(path);
        requests.Add(request);
        return request;
    }

    public static void ClearAssets()
    {
        requests.Clear();
    }
}
