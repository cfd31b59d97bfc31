using System;
using UnityEngine;

/// <summary>
/// One entry of a menu's list, showing a model. Initialize keeps the model and lets the entry fill
/// itself; a tap is passed on to whoever listens.
/// </summary>
public abstract class UIEntry<T> : MonoBehaviour
{
    public T Model { get; private set; }

    public event Action<UIEntry<T>> OnTapEntry;

    public void Initialize(T model)
    {
        Model = model;
        OnInitialize(model);
    }

    public abstract void OnInitialize(T model);

    public virtual void OnTap_Entry()
    {
        if (OnTapEntry != null)
        {
            OnTapEntry(this);
        }
    }
}
