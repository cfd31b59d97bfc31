using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Singleton that tracks active enemies and the subset counted for victory, and the enemy spawn
/// points of the loaded map.
/// </summary>
public class EnemyManager : SimpleSingleton<EnemyManager>
{
    public Action<AEntityContainer> OnInitializeEnemy;

    public Action<AEntityContainer> OnActivateEnemy;
    public Action<AEntityContainer> OnDeactivateEnemy;

    public List<AEntityContainer> Enemies = new List<AEntityContainer>();
    public List<AEntityContainer> EssentialEnemies = new List<AEntityContainer>();

    private List<SpawnPoint_Enemy> EnemySpawnPoints = new List<SpawnPoint_Enemy>();

    protected override void Awake()
    {
        base.Awake();
        // Subscribes for later map loads and also runs the handler once now, so a map already
        // loaded before Awake still gets its spawn points collected.
        BattleMapLoader.GetInstance.OnMapLoaded += GetInstance_OnMapLoaded;
        GetInstance_OnMapLoaded();
    }

    private void GetInstance_OnMapLoaded()
    {
        // Cleared first so spawn points from a previous map never count toward
        // IsEssentialEnemyRemaining.
        EnemySpawnPoints.Clear();
        EnemySpawnPoints.AddRange(FindObjectsOfType<SpawnPoint_Enemy>());

        EnemyLoader.GetInstance.OnBattleMapLoaded();
    }

    public void InitializeEnemyContainer(AEntityContainer enemy)
    {
        // Puts the whole enemy hierarchy on layer 11 before listeners run, so anything they do
        // already sees the enemy layer.
        enemy.gameObject.SetLayerRecursively(11);

        if (OnInitializeEnemy != null)
        {
            OnInitializeEnemy(enemy);
        }
    }
    /// <summary>
    /// Activates the enemy and registers it as an active enemy
    /// </summary>
    /// <param name="enemy">The container of the enemy to activate</param>
    /// <param name="isEssential">True if the enemy should be counted will battling to determine victory</param>
    /// <returns>True if the enemy was activated</returns>
    public bool ActivateEnemy(AEntityContainer enemy, bool isEssential)
    {
        bool isActivated = false;

        // Removing and re-adding means the following Contains check always passes, so activation
        // always succeeds and the enemy moves to the end of the list.
        if (Enemies.Contains(enemy))
        {
            Enemies.Remove(enemy);
        }

        if (!Enemies.Contains(enemy))
        {
            Enemies.Add(enemy);

            EntityContainer_Enemy entityContainerEnemy = enemy.GetComponent<EntityContainer_Enemy>();
            entityContainerEnemy.SetEssential(isEssential);
            // EssentialEnemies is not checked for duplicates, so activating the same essential
            // enemy twice adds it twice; DestroyEnemy removes only one entry per call.
            if(isEssential)
                EssentialEnemies.Add(enemy);

            enemy.Loader.WakeUp();

            if (OnActivateEnemy != null)
            {
                OnActivateEnemy(enemy);
            }

            isActivated = true;
        }
        

        return isActivated;
    }

    public IEnumerator PreloadEnemies_IE()
    {
        // Only the master client preloads; on other clients this coroutine ends at once.
        if (NetworkManager.IsMasterClient)
        {
            SpawnPoint_Enemy[] enemies = FindObjectsOfType<SpawnPoint_Enemy>();

            for (int i = 0; i < enemies.Length; i++)
            {
                // All preloads are started before any waiting, so they run together rather than
                // one after another.
                enemies[i].Preload();
            }

            for (int i = 0; i < enemies.Length; i++)
            {
                // Waits a frame at a time until every spawn point reports preloaded; a spawn point
                // that never finishes stalls the coroutine forever.
                while (!enemies[i].IsPreloaded)
                {
                    yield return null;
                }
            }
        }
    }

    public void SpawnInitEnemies()
    {
        // Only the master client spawns; other clients receive enemies through NetworkEnemyLoader.
        if (NetworkManager.IsMasterClient)
        {
            SpawnPoint_Enemy[] enemies = FindObjectsOfType<SpawnPoint_Enemy>();

            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].SpawnOnInit)
                {
                    enemies[i].Spawn();
                }
            }
        }
    }

    /// <summary>
    /// Calls back as defeated, but does not deactivate the enemy
    /// </summary>
    public void SetEnemyDefeated(AEntityContainer enemy)
    {
        if (OnDeactivateEnemy != null)
        {
            OnDeactivateEnemy(enemy);
        }
    }

    /// <summary>
    /// Returns false only for a null enemy; otherwise it drops the enemy from both lists and puts
    /// its loader to sleep.
    /// </summary>
    public bool DestroyEnemy(AEntityContainer enemy)
    {
        if (enemy != null)
        {
            if (Enemies.Contains(enemy))
            {
                Enemies.Remove(enemy);
            }

            if (EssentialEnemies.Contains(enemy))
            {
                EssentialEnemies.Remove(enemy);
            }

            enemy.Loader.SetAsleep(true);

            return true;
        }
        else
        {
            return false;
        }

        
    }

    private EntityController GetClosestEntityFromPos(Vector3 position, List<AEntityContainer> list)
    {
        EntityController closest = null;
        // -1 marks no candidate yet, since real squared distances are never negative.
        float closestDistance = -1f;

        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].IsValid())
                continue;

            // Squared distances compare the same way as real ones and skip the square root, for
            // example 9 against 16 for distances 3 and 4.
            float dist = (list[i].Entity.LocalTransform.position - position).sqrMagnitude;

            if (closestDistance < 0f || dist < closestDistance)
            {
                closestDistance = dist;
                closest = list[i].Entity;
            }
        }

        return closest;
    }

    public EntityController GetClosestEnemyFromPos(Vector3 position)
    {
        return GetClosestEntityFromPos(position, Enemies);
    }

    public EntityController GetClosestEssentialEnemyFromPos(Vector3 position)
    {
        return GetClosestEntityFromPos(position, EssentialEnemies);
    }

    private bool IsEnemyStillValid(AEntityContainer container)
    {
        if (container != null)
        {
            if (container.IsValid())
            {
                return true;
            }

            //Special case check to see if this is a network entity that has been unspawned. If it has, then its not valid.
            if (container.Entity != null && container.Entity.DeathController != null)
            {
                // An entity that fails IsValid but has not been unspawned still counts as
                // remaining, so victory waits until it is actually unspawned.
                return !container.Entity.DeathController.IsUnspawned;
            }
        }

        return false;
    }

    /// <summary>
    /// Check to see if there's still any enemy in the stage remaining that is considered essential (by required to battle) to determine victory
    /// </summary>
    /// <returns>True if still enemy the battle should still continue</returns>
    public bool IsEssentialEnemyRemaining()
    {
        //Check if there's still any of the enemies in "EssentialEnemies" are valid (not marked for destruction)
        if (EssentialEnemies.Exists(IsEnemyStillValid))
        {
            return true;
        }

        //Check if there's still any essential enemy spawners available or not
        return EnemySpawnPoints.Exists(x => x.IsEssential && x.ModelId > 0 && !x.IsSpawned);
    }

    public void Clear()
    {

        while (Enemies.Count > 0)
        {
            // DestroyEnemy removes the enemy itself; only a null entry, which it refuses, needs
            // removing here, or the loop would never end.
            if (!DestroyEnemy(Enemies[0]))
            {
                Enemies.RemoveAt(0);
            }
        }

        Enemies.Clear();
    }
}
