using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of a menu scene: lists the menus the scene holds.
/// </summary>
public class UIScene : MonoBehaviour
{
    public List<UIMenu> MenuList = new List<UIMenu>();

    /// <summary>
    /// Takes the menus below this root when none were listed, and hides them until opened.
    /// </summary>
    public void Init(Scene scene)
    {
        if (MenuList.Count == 0)
        {
            MenuList.AddRange(GetComponentsInChildren<UIMenu>(true));
        }
        for (int i = 0; i < MenuList.Count; i++)
        {
            MenuList[i].gameObject.SetActive(false);
        }
    }
}
