using Models;
using UnityEngine.UI;

/// <summary>
/// A character of the player with its level.
/// </summary>
public class UICharacterStatusEntry : UIEntry<UserCharacter>
{
	public Text LevelText;

	public override void OnInitialize(UserCharacter model)
	{
		LevelText.text = model.level.ToString();
	}
}
