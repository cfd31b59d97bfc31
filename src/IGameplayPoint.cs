using UnityEngine;

/// <summary>
/// A point of a battle map that the battle looks for by distance (warp points, safe areas...).
/// </summary>
public interface IGameplayPoint
{
    bool isActiveAndEnabled { get; }

    Transform LocalTransform { get; }
}
