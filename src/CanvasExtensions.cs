using UnityEngine;

public static class CanvasExtensions
{
    public enum SortingLayerTypes
    {
        Default,
        Tutorial
    }

    public static void SetCanvasLayer(this Canvas canvas, SortingLayerTypes layer)
    {
        canvas.sortingLayerName = layer.ToString();
    }

    /// <summary>
    /// Converts a screen position to a local position in a screen-space canvas, whose scale is its
    /// scale factor and whose centre is the centre of the screen.
    /// </summary>
    public static Vector3 ScreenToCanvas(this Canvas canvas, Vector3 screenPosition)
    {
        Vector3 scale = canvas.transform.localScale;
        return new Vector3((screenPosition.x - Screen.width * 0.5f) / scale.x, (screenPosition.y - Screen.height * 0.5f) / scale.y, 0f);
    }
}
