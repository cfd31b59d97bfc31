using UnityEngine;

/// <summary>
/// A page of the debug menu (debug builds only): a title, a GUI and an update.
/// </summary>
public abstract class ADebugWatcher : MonoBehaviour
{
    public abstract string Title { get; }

    protected abstract void OnDisplayGUI();

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnAwake()
    {
    }
}
