using UnityEngine;

/// <summary>
/// Base of the game's singletons. The first instance registers itself; any later one is marked
/// for destroy and its object is destroyed.
/// </summary>
public abstract class ASingleton<T> : MonoBehaviour where T : ASingleton<T>
{
    protected static T instance;

    public static T GetInstance
    {
        get
        {
            return instance;
        }
    }

    public bool IsMarkedForDestroy { get; private set; }

    public static bool HasInstance()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            IsMarkedForDestroy = true;
            Destroy(gameObject);
            return;
        }
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
