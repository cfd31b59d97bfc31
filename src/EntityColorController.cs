using UnityEngine;

/// <summary>
/// Tints of an entity's model (hit, heal, status); nothing is drawn, so only the settings are kept.
/// </summary>
public class EntityColorController : MonoBehaviour
{
    [System.Serializable]
    public class ColorInfos
    {
        public Color Color = Color.white;
    }
}
