using UnityEngine.UI;

/// <summary>
/// A quest as the quest header and lists show it: its name and the stamina it costs.
/// </summary>
public class UIQuestEntry : UIEntry<Models.MasterData_Quest>
{
    public Text QuestName;
    public Text Stamina;

    public override void OnInitialize(Models.MasterData_Quest model)
    {
        QuestName.text = model.name;
        Stamina.text = model.stamina.ToString();
    }
}
