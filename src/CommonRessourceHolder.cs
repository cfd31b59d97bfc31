using System.Collections.Generic;
using UnityEngine;
using Models;

/// <summary>
/// The sprites shared by the icons, set in the editor: item icons by item id (from 1) and card
/// frames and backgrounds by element (from None). A missing one gives no sprite.
/// </summary>
public class CommonRessourceHolder : SimpleSingleton<CommonRessourceHolder>
{
	public List<Sprite> ItemIcons = new List<Sprite>();
	public List<Sprite> CardFrames = new List<Sprite>();
	public List<Sprite> CardBGs = new List<Sprite>();
	public List<Color> ElementColors = new List<Color>();

	public Sprite GetIconForItemType(MasterData_Item.Items item)
	{
		return Get(ItemIcons, (int)item - 1);
	}

	public Sprite GetCardFrameForElement(ApiConstants.CardElements element)
	{
		return Get(CardFrames, (int)element);
	}

	public Sprite GetCardBGForElement(ApiConstants.CardElements element)
	{
		return Get(CardBGs, (int)element);
	}

	public Color GetColorForElement(ApiConstants.CardElements element)
	{
		return (int)element < ElementColors.Count ? ElementColors[(int)element] : Color.white;
	}

	private static Sprite Get(List<Sprite> sprites, int index)
	{
		return (index >= 0 && index < sprites.Count) ? sprites[index] : null;
	}
}
