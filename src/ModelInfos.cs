using UnityEngine;

/// <summary>
/// The parts of a model prefab.
/// </summary>
public class ModelInfos : MonoBehaviour
{
    public Animator Animator;
}
