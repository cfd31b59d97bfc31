using UnityEngine;

/// <summary>
/// A hero's gauges on the battle UI; only the status tint settings are read.
/// </summary>
public class PlayerUIController : MonoBehaviour
{
    [System.Serializable]
    public class ColorInfos
    {
        public Color Color = Color.white;
    }
}
