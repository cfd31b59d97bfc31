using UnityEngine;

namespace Scenes.BattleMain.OctoSprite
{
    /// <summary>
    /// A hit area of an entity; hits are computed by distance, so only the debug switch is kept.
    /// </summary>
    public abstract class AHitbox : MonoBehaviour
    {
        public static bool isColliderVisible;
    }
}
