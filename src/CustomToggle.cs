using UnityEngine;

/// <summary>
/// An on/off switch whose state the menus set; the tap itself is wired to the menu's handler.
/// </summary>
public class CustomToggle : MonoBehaviour
{
	public bool IsOn { get; set; }
	public bool Interactable { get; set; }
}
