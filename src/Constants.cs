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
        GetItem,
        Meter,
    }

    /// <summary>
    /// Jingles; the value is the number of the clip "jin_{n}" in Sounds/SE/JINGLE.
    /// </summary>
    public enum JingleType
    {
        Win = 1,
        RankUp,
    }

    /// <summary>
    /// Battle voices; the value ends the clip name of a character's voice.
    /// </summary>
    public enum BattleVoiceType
    {
        Victory = 1,
        WakeRank,
    }

    /// <summary>
    /// Hero medal rate by the party's total rarity: the first key not below the total gives the rate.
    /// </summary>
    public static readonly SortedDictionary<int, float> RarityRate = new SortedDictionary<int, float>()
    {
        { 10, 1f }, { 20, 1.2f }, { 30, 1.5f }, { int.MaxValue, 2f },
    };

    /// <summary>
    /// Hero medal rate by the number of players who fought together.
    /// </summary>
    public static readonly Dictionary<int, float> MultiRate = new Dictionary<int, float>()
    {
        { 2, 1.2f }, { 3, 1.4f }, { 4, 1.6f },
    };
}
