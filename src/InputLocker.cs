/// <summary>
/// Counted input lock: each Lock needs its Unlock. While any lock is held, InputManager ignores
/// input.
/// </summary>
public class InputLocker : MonoSingleton<InputLocker>
{
    private int lockCount;

    public bool IsLocked
    {
        get
        {
            return lockCount > 0;
        }
    }

    public void Lock()
    {
        lockCount++;
        ApplyLock();
    }

    public void Unlock()
    {
        if (lockCount > 0)
        {
            lockCount--;
        }
        ApplyLock();
    }

    private void ApplyLock()
    {
        if (SimpleSingleton<InputManager>.HasInstance())
        {
            SimpleSingleton<InputManager>.GetInstance.SetIgnoreInput(IsLocked);
        }
    }
}
