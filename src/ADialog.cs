using UnityEngine;

/// <summary>
/// Base of the dialogs. A dialog hides itself when it wakes up closed, shows its object while
/// open, and tells DialogManager when it opens and closes.
/// </summary>
public abstract class ADialog : MonoBehaviour
{
    public bool IsOpen { get; private set; }

    /// <summary>
    /// Whether the back button closes this dialog (through OnEscape).
    /// </summary>
    public virtual bool IsEscapable
    {
        get
        {
            return true;
        }
    }

    protected virtual void Awake()
    {
        if (!IsOpen)
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    public virtual void Open()
    {
        Open(false);
    }

    // No transition is played, so skipping it changes nothing.
    public void Open(bool forceInFront, bool skipTransition)
    {
        Open(forceInFront);
    }

    public void Open(bool forceInFront)
    {
        // Set before the object is shown, so an Awake run by that activation keeps it shown.
        IsOpen = true;
        gameObject.SetActive(true);
        if (forceInFront)
        {
            transform.SetAsLastSibling();
        }
        if (ASingleton<DialogManager>.HasInstance())
        {
            MonoSingleton<DialogManager>.GetInstance.SetDialogOpen(this, true);
        }
    }

    public virtual void Close()
    {
        IsOpen = false;
        gameObject.SetActive(false);
        if (ASingleton<DialogManager>.HasInstance())
        {
            MonoSingleton<DialogManager>.GetInstance.SetDialogOpen(this, false);
        }
    }

    public virtual void OnEscape()
    {
        Close();
    }

    protected virtual void OnDestroy()
    {
    }
}
