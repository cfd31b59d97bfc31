using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a value against its maximum, such as a card's level or luck; IsMax once it is reached.
/// </summary>
public class LuckIcon : MonoBehaviour
{
	public Text ValueText;

	public GameObject MaxIcon;

	public bool IsMax { get; private set; }

	public void Create(int value, int max)
	{
		IsMax = value >= max;
		ValueText.text = value.ToString();
		MaxIcon.SetActiveSafe(IsMax);
	}

	public void Create(PlayerCharacterModel characterModel)
	{
		Create(characterModel.luck, characterModel.Card.max_luck);
	}

	public void Clear()
	{
		IsMax = false;
		ValueText.text = string.Empty;
		MaxIcon.SetActiveSafe(false);
	}
}
