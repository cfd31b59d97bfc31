using System.Collections.Generic;

/// <summary>
/// Values shared by every part of the game.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Scenes shown full screen, with the device's status bar hidden.
    /// </summary>
    public static readonly List<string> NoStatusBarScenes = new List<string>()
    {
        "BattleScene",
        "LoadingScene",
    };

    /// <summary>
    /// Battle sound effects; the value is the number of the clip "se{n}" in Sounds/SE/BATTLE.
    /// </summary>
    public enum BattleSE
    {
        None = 0,
    }

    /// <summary>
    /// Menu sound effects; the value is the number of the clip "se{n}" in Sounds/SE/COMMON.
    /// </summary>
    public enum UISEType
    {
        None = 0,
        Validate,
        Invalidate,
        Warning,
        GetItems,
        Change,
        Sell,
        LevelUp,
    }

    /// <summary>
    /// Jingles; the value is the number of the clip "jin_{n}" in Sounds/SE/JINGLE.
    /// </summary>
    public enum JingleType
    {
        Win = 1,
    }

    /// <summary>
    /// Battle voices; the value ends the clip name of a character's voice.
    /// </summary>
    public enum BattleVoiceType
    {
        Victory = 1,
    }
}
