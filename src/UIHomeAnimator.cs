using UnityEngine;

/// <summary>
/// The home screen's animated parts; its information icon is refreshed after a reward is taken.
/// </summary>
public class UIHomeAnimator : MonoBehaviour
{
	public MainUI_HomeInfomationIcon _home_icon;
}
