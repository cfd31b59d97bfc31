using UnityEngine;

/// <summary>
/// Base of a menu's controller: the UIMenu on the same object calls these hooks as UIMenuManager
/// loads, opens, focuses and closes it. Each does nothing by default.
/// </summary>
public abstract class AUIMenuEventListener : MonoBehaviour
{
    // Whether this menu took the shared background parts, to give them back on deactivate.
    protected bool m_UseBG;

    public bool IsMenuActive
    {
        get
        {
            UIMenu menu = GetComponent<UIMenu>();
            return menu != null && menu.IsMenuActive;
        }
    }

    /// <summary>
    /// Once, when the menu's scene is loaded; a returned coroutine is waited for.
    /// </summary>
    public virtual Coroutine Initialize()
    {
        return null;
    }

    public virtual void OnMenuActivate(UIMenu menu)
    {
        OnMenuActivate();
    }

    public virtual void OnMenuActivate()
    {
    }

    public virtual void OnMenuDeactivate()
    {
    }

    public virtual void OnPrepareDeactivate()
    {
    }

    public virtual void OnGainFocus()
    {
    }

    public virtual void OnLoseFocus()
    {
    }

    public virtual void OnRemoveFromHistory()
    {
    }
}
