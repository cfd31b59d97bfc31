/*
 * A tappable item cell. The icon comes from CommonRessourceHolder by item type, and the count
 * label is shown only through the overload that takes a count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIItemEntry : MonoBehaviour
{
	public Image frameImage;

	public Image iconImage;

	public Text countText;

	public Image inputLockImage;

	public event Action<UIItemEntry> onTapEvent;

	public void Initialize(Models.MasterData_Item item)
	{
		iconImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetIconForItemType(item.Item);
		SetVisibleCountText(visible: false);
	}

	public void Initialize(Models.MasterData_Item item, int count)
	{
		Initialize(item);
		// A count of 3 reads "x3". The label is shown again here because the one-argument
		// Initialize hid it.
		countText.text = $"x{count.ToString()}";
		SetVisibleCountText(visible: true);
	}

	private void SetVisibleCountText(bool visible)
	{
		countText.gameObject.SetActive(visible);
	}

	public void SetVisibleInputLockImage(bool visible)
	{
		inputLockImage.gameObject.SetActive(visible);
	}

	public void Clear()
	{
		frameImage.sprite = null;
		iconImage.sprite = null;
		countText.text = string.Empty;
		SetVisibleInputLockImage(visible: false);
	}

	public void OnTap()
	{
		if (this.onTapEvent != null)
		{
			this.onTapEvent(this);
		}
	}
}
