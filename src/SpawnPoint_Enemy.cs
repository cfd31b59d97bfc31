using System.Collections;
using UnityEngine;

/// <summary>
/// Battle map marker: where an enemy of ModelId (an enemy id of the master data) is preloaded and spawned.
/// </summary>
public class SpawnPoint_Enemy : MonoBehaviour
{
    public int ModelId;
    public bool IsEssential = true;
    public bool SpawnOnInit = true;

    public bool IsPreloaded { get; private set; }
    public bool IsSpawned { get; private set; }

    public void Preload()
    {
        StartCoroutine(Preload_IE());
    }

    private IEnumerator Preload_IE()
    {
        var operation = EnemyLoader.GetInstance.PreloadEnemy(this);
        if (operation != null)
        {
            yield return operation;
        }
        IsPreloaded = true;
    }

    public void Spawn()
    {
        EnemyLoader.GetInstance.ActivateEnemy(this);
    }

    public void RegisterEnemy(AEntityContainer enemy)
    {
        IsSpawned = true;
    }
}
