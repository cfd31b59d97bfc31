using Models;
using UnityEngine.UI;

/// <summary>
/// Shows one card: its name, level and maximum level.
/// </summary>
public class DialogCardDetailController : ADialog
{
    public Text CardName;
    public Text Level;
    public Text MaxLevel;

    public void Open(UICardEntry cardEntry)
    {
        Open(cardEntry.CharacterModel);
    }

    public void Open(PlayerCharacterModel characterModel)
    {
        CardName.text = characterModel.Card.card_name;
        Level.text = characterModel.level.ToString();
        MaxLevel.text = characterModel.MaxLevel.ToString();
        Open();
    }
}
