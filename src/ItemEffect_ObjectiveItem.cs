using UnityEngine;

/// <summary>
/// Battle map marker: an item the quest's objective asks the players to reach.
/// </summary>
public class ItemEffect_ObjectiveItem : MonoBehaviour, IGameplayPoint
{
    public Transform LocalTransform
    {
        get { return transform; }
    }
}
