using UnityEngine;

/// <summary>
/// Battle map marker: the place that leads to the quest's next map.
/// </summary>
public class NextMapWarpPoint : MonoBehaviour, IGameplayPoint
{
    public Transform LocalTransform
    {
        get { return transform; }
    }
}
