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

    private void Awake()
    {
        OnAwake();
    }

    private void Update()
    {
        OnUpdate();
    }

    /// <summary>
    /// Draws the page; DebugMenu calls it from its OnGUI while the page is shown.
    /// </summary>
    public void DisplayGUI()
    {
        OnDisplayGUI();
    }
}
