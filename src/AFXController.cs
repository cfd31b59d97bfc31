using UnityEngine;

/// <summary>
/// A pooled battle effect; active while it plays.
/// </summary>
public abstract class AFXController : MonoBehaviour
{
}
