using UnityEngine;

/// <summary>
/// Battle map marker: an area where the players are safe.
/// </summary>
public class SafeArea : MonoBehaviour, IGameplayPoint
{
    public Transform LocalTransform
    {
        get { return transform; }
    }
}
