using UnityEngine;

/// <summary>
/// Victory stage marker: where the winner's victory model stands.
/// </summary>
public class SpawnPoint_Victory : MonoBehaviour, IGameplayPoint
{
    public Transform LocalTransform
    {
        get { return transform; }
    }
}
