using UnityEngine;

/// <summary>
/// The material picker of an evolution; the evolution entry picks its materials itself, so it only opens and closes.
/// </summary>
public class MainUI_Evolution_ObjectMaterialMenu : MonoBehaviour
{
    public void Reset()
    {
        OnTap_CloseMenu();
    }

    public void OnTap_CloseMenu()
    {
        gameObject.SetActive(false);
    }
}
