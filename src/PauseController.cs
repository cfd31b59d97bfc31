using UnityEngine;

/// <summary>
/// Pauses the battle: the back button stops or restarts the game's time.
/// </summary>
public class PauseController : MonoBehaviour
{
    public static bool IsPaused { get; private set; }

    public static void OnPressed_BackButton()
    {
        IsPaused = !IsPaused;
        MonoSingleton<TimeManager>.GetInstance.SetTimeScale(IsPaused ? 0f : TimeManager.DefaultScale);
    }
}
