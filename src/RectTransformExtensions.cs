using UnityEngine;

public static class RectTransformExtensions
{
	/// <summary>
	/// Makes the rect fill its parent.
	/// </summary>
	public static void Stretch(this RectTransform rectTransform)
	{
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
	}
}
