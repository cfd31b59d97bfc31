using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the object icons of the lists: the number shown on an icon picked in order.
/// </summary>
public class IconBase : MonoBehaviour
{
	public Text SelectNumberText;

	public void SetSelectNumber(int number)
	{
		SelectNumberText.text = number.ToString();
	}
}
