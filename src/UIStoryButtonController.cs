using UnityEngine;

/// <summary>
/// The story button of the main screen, shown while a menu asks for it (MainSceneAccessoryController).
/// </summary>
public class UIStoryButtonController : MonoBehaviour
{
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
