// Stand-in for NGUI (NGUITools): the AddMissingComponent extension.
using UnityEngine;

public static class NGUITools
{
    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }
}
