using UnityEngine;

/// <summary>
/// Long press on an icon: DurationTime is how long, in seconds, the press must be held.
/// </summary>
public class LongPressEventTrigger : MonoBehaviour
{
	public float DurationTime = 0.5f;
}
