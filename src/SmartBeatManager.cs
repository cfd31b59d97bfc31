/// <summary>
/// Crash-report analytics service. The game only hands it context, which is kept here.
/// </summary>
public class SmartBeatManager : MonoSingleton<SmartBeatManager>
{
    /// <summary>
    /// Each value holds the last one passed to its setter, and is null or 0 before that.
    /// </summary>
    public string LastSceneName { get; private set; }

    public int MainCharacterID { get; private set; }

    public int SubCharacterID { get; private set; }

    public string UserID { get; private set; }

    public string BattleMap { get; private set; }

    /// <summary>
    /// Each setter stores its argument as given, with no checks, and overwrites only its own value.
    /// </summary>
    public void SetLastSceneName(string sceneName)
    {
        LastSceneName = sceneName;
    }

    public void SetMainCharacterID(int characterID)
    {
        MainCharacterID = characterID;
    }

    public void SetSubCharacterID(int characterID)
    {
        SubCharacterID = characterID;
    }

    public void SetBattleMap(string mapName)
    {
        BattleMap = mapName;
    }

    public void SetUserID(string userID)
    {
        UserID = userID;
    }
}
