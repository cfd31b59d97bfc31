using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of a prefab. An inactive copy is free; Get hands one out (the caller activates
/// it) and makes a new copy when all are in use.
/// </summary>
public class PoolSystem<T> where T : Component
{
    public List<T> Pool { get; private set; }

    private T prefab;
    private Transform holder;

    public PoolSystem()
    {
        Pool = new List<T>();
    }

    public bool IsInitialized
    {
        get { return prefab != null; }
    }

    public void GeneratePoolFromPrefab(T prefab, int count, Transform holder)
    {
        this.prefab = prefab;
        this.holder = holder;
        for (int i = 0; i < count; i++)
        {
            AddNew();
        }
    }

    public T Get()
    {
        T free = Pool.Find(x => x != null && !x.gameObject.activeSelf);
        if (free == null)
        {
            free = AddNew();
        }
        return free;
    }

    public void DeactivateAll()
    {
        foreach (T item in GetAllCurrentlyUsed())
        {
            item.gameObject.SetActive(false);
        }
    }

    public List<T> GetAllCurrentlyUsed()
    {
        return Pool.FindAll(x => x != null && x.gameObject.activeSelf);
    }

    public int GetCount()
    {
        return Pool.Count;
    }

    public void SetPoolCount(int count)
    {
        while (Pool.Count < count)
        {
            AddNew();
        }
    }

    private T AddNew()
    {
        T item = Object.Instantiate(prefab, holder);
        item.gameObject.SetActive(false);
        Pool.Add(item);
        return item;
    }
}
