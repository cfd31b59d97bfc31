using UnityEngine;

/// <summary>
/// Singleton of a manager that must always be there: when none was loaded yet, GetInstance
/// creates it on its own object, kept across scene loads.
/// </summary>
public abstract class MonoSingleton<T> : ASingleton<T> where T : MonoSingleton<T>
{
    public static new T GetInstance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                // AddComponent runs Awake, which registers the instance.
                go.AddComponent<T>();
            }
            return instance;
        }
    }
}
