using UnityEngine;

/// <summary>
/// Helpers on GameObject used across the game.
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// SetActive that accepts a missing object and skips a change to the same state.
    /// </summary>
    public static void SetActiveSafe(this GameObject go, bool active)
    {
        if (go != null && go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayerRecursively(layer);
        }
    }
}
