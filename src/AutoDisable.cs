using UnityEngine;

/// <summary>
/// Deactivates its object once the time given to SetTimedDisable has passed (unscaled time).
/// </summary>
public class AutoDisable : MonoBehaviour
{
    private float remainingTime;
    private bool isTimed = false;

    public void SetTimedDisable(float duration)
    {
        remainingTime = duration;
        isTimed = true;
    }

    private void Update()
    {
        if (isTimed)
        {
            remainingTime -= Time.unscaledDeltaTime;
            if (remainingTime <= 0f)
            {
                isTimed = false;
                gameObject.SetActive(false);
            }
        }
    }
}
