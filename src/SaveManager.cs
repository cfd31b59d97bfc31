using System.Collections.Generic;
using Models;

/// <summary>
/// Keeps the progress of a quest run so it can be resumed after the game was closed.
/// </summary>
public class SaveManager : SimpleSingleton<SaveManager>
{
    const string KEY_SAVED_BATTLE_MAP_INDEX = "key_save_battle_map_index";
    const string BattleSaveFile = "battle_save";

    // The running quest and the heroes it was launched with, kept by Serializer beside the map index.
    [System.Serializable]
    class BattleSave
    {
        public int QuestID, MapIndex;
        public List<BattleCharacterModel> Characters;
    }

    /// <summary>
    /// The map of the quest the saved run had reached; 0 when nothing was saved.
    /// </summary>
    public int GetSavedBattleMapIndex()
    {
        return PlayerPrefsHelper.GetIntValue(KEY_SAVED_BATTLE_MAP_INDEX, 0);
    }

    public bool HasValidSave()
    {
        return PlayerPrefsHelper.GetIntValue(KEY_SAVED_BATTLE_MAP_INDEX, -1) >= 0;
    }

    /// <summary>
    /// Marks the next quest run as the saved one, so its battle starts from the saved map; with the saved quest
    /// at hand, it is put back and the battle loaded.
    /// </summary>
    public void DoLoadProcess()
    {
        WebModelData data = MonoSingleton<WebModelData>.GetInstance;
        BattleSave save = Serializer.Load<BattleSave>(BattleSaveFile);
        if (save != null)
        {
            QuestModel quest = data.CurrentQuestModel;
            quest.Clear();
            quest.SelectedQuest = data.MasterData.Quests.Find((MasterData_Quest x) => x.quest_id == save.QuestID);
            quest.CurrentDeck = new CurrentBattleDeck(PlayerInfoModel.GenerateMyModel());
            quest.CurrentDeck.Characters.Clear(); // the saved heroes, with their cards from the master data
            foreach (BattleCharacterModel character in save.Characters)
            {
                character.MasterCard = data.MasterData.Cards.Find((MasterData_Card x) => x.card_id == character.data_id);
                quest.CurrentDeck.Characters.Add(character);
            }
        }
        data.CurrentQuestModel.Data.ShouldExecuteInGameLoad = true;
        if (save != null)
        {
            WorldManager.LoadLevel("BattleScene", true);
        }
    }

    /// <summary>
    /// Saves the running quest and the map it starts.
    /// </summary>
    public void SaveBattle(int mapIndex)
    {
        QuestModel quest = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel;
        BattleSave save = new BattleSave { QuestID = quest.SelectedQuest.quest_id, MapIndex = mapIndex, Characters = quest.CurrentDeck.Characters };
        Serializer.Save(BattleSaveFile, save);
        PlayerPrefsHelper.SetIntValue(KEY_SAVED_BATTLE_MAP_INDEX, mapIndex);
    }

    public void ClearSave()
    {
        Serializer.Clear(BattleSaveFile);
        PlayerPrefsHelper.RemoveKey(KEY_SAVED_BATTLE_MAP_INDEX);
    }
}
