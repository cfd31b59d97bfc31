using UnityEngine;

/// <summary>
/// One menu of a UI scene, opened and closed by UIMenuManager. Menus change at once: no
/// animation is played, so IsInAnimation stays false.
/// </summary>
public class UIMenu : MonoBehaviour
{
    public enum AnimationTypes
    {
        Open,
        Close,
        ReplaceFromSelf,
        ReplaceToSelf,
        ReplaceFromSelfInverted,
        ReplaceToSelfInverted,
    }

    public UIMenuDefinitions.Menu MenuType;

    public bool IsMenuActive
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    public bool IsDeactivating { get; private set; }

    public bool HasFocus { get; private set; }

    public bool IsInAnimation { get; private set; }

    public int Depth { get; private set; }

    public Coroutine Initialize()
    {
        return null;
    }

    /// <summary>
    /// A menu with its own canvas is drawn in depth order.
    /// </summary>
    public void SetDepth(int depth)
    {
        Depth = depth;
        Canvas canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            canvas.sortingOrder = depth;
        }
    }

    public void DoAnimation(AnimationTypes animationType, bool skipAnimation = false)
    {
    }

    public void OnActivate()
    {
        IsDeactivating = false;
        gameObject.SetActive(true);
    }

    public void OnPrepareDeactivate()
    {
        IsDeactivating = true;
    }

    public void OnDeactivate()
    {
        IsDeactivating = false;
        gameObject.SetActive(false);
    }

    public void OnGainFocus()
    {
        HasFocus = true;
    }

    public void OnLoseFocus()
    {
        HasFocus = false;
    }

    public void OnRemoveFromHistory()
    {
    }
}
