using UnityEngine;

/// <summary>
/// Battle map marker: a point the battle visits in the order of Index, starting from 1.
/// </summary>
public class InterestPoint : MonoBehaviour, IGameplayPoint
{
    public int Index = 1;

    public Transform LocalTransform
    {
        get { return transform; }
    }
}
