/// <summary>
/// Keeps the progress of a quest run so it can be resumed after the game was closed.
/// </summary>
public class SaveManager : SimpleSingleton<SaveManager>
{
    const string KEY_SAVED_BATTLE_MAP_INDEX = "key_save_battle_map_index";

    /// <summary>
    /// The map of the quest the saved run had reached; 0 when nothing was saved.
    /// </summary>
    public int GetSavedBattleMapIndex()
    {
        return PlayerPrefsHelper.GetIntValue(KEY_SAVED_BATTLE_MAP_INDEX, 0);
    }
}
