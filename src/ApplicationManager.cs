using UnityEngine;

/// <summary>
/// Application-wide helpers: memory upkeep and the game reset.
/// </summary>
public static class ApplicationManager
{
    // Managed memory above which unused assets are dropped.
    const long MemoryLimit = 512L * 1024 * 1024;

    /// <summary>
    /// The zoom applied to the screen's resolution; the game runs at the native resolution.
    /// </summary>
    public static float AppliedZoomFactor
    {
        get { return 1f; }
    }

    /// <summary>
    /// Whether the screen keeps the game's aspect ratio (letterbox); a debug menu switch.
    /// </summary>
    public static bool ProtectAspectRatio = true;

    public static void FreeMemoryIfNecessary()
    {
        if (System.GC.GetTotalMemory(false) > MemoryLimit)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Restarts the game from the title, through the reset scene.
    /// </summary>
    public static void Reset()
    {
        ResetSceneController.ResetGame();
    }
}
