using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One menu of a UI scene, opened and closed by UIMenuManager, which tells its controller (the
/// AUIMenuEventListener on the same object). Menus change at once: no animation is played, so
/// IsInAnimation stays false.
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

    public AUIMenuEventListener MenuEventListener
    {
        get
        {
            return GetComponent<AUIMenuEventListener>();
        }
    }

    public Canvas Canvas
    {
        get
        {
            return GetComponent<Canvas>();
        }
    }

    public event Action OnActivateAction;

    public event Action OnDeactiveAction;

    /// <summary>
    /// The controller's set-up may run coroutines, so the menu is shown until it is done, then
    /// hidden until opened.
    /// </summary>
    public Coroutine Initialize()
    {
        if (MenuEventListener == null)
        {
            return null;
        }
        gameObject.SetActive(true);
        return StartCoroutine(Initialize_IE());
    }

    private IEnumerator Initialize_IE()
    {
        yield return MenuEventListener.Initialize();
        gameObject.SetActive(false);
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
        if (MenuEventListener != null)
        {
            MenuEventListener.OnMenuActivate(this);
        }
        if (OnActivateAction != null)
        {
            OnActivateAction();
        }
    }

    public void OnPrepareDeactivate()
    {
        IsDeactivating = true;
        if (MenuEventListener != null)
        {
            MenuEventListener.OnPrepareDeactivate();
        }
    }

    /// <summary>
    /// Also called for a menu already hidden (a replaced menu left in a closed history), so the
    /// controller hears of it only while the menu is shown.
    /// </summary>
    public void OnDeactivate()
    {
        IsDeactivating = false;
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (MenuEventListener != null)
        {
            MenuEventListener.OnMenuDeactivate();
        }
        if (OnDeactiveAction != null)
        {
            OnDeactiveAction();
        }
        gameObject.SetActive(false);
    }

    public void OnGainFocus()
    {
        HasFocus = true;
        if (MenuEventListener != null)
        {
            MenuEventListener.OnGainFocus();
        }
    }

    public void OnLoseFocus()
    {
        HasFocus = false;
        if (MenuEventListener != null)
        {
            MenuEventListener.OnLoseFocus();
        }
    }

    public void OnRemoveFromHistory()
    {
        if (MenuEventListener != null)
        {
            MenuEventListener.OnRemoveFromHistory();
        }
    }
}
