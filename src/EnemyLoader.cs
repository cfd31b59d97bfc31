/*
 * Keeps one pool of enemy containers per enemy model ID and fills it ahead of use. The master
 * client preloads containers from EnemyEntityContainerPrefab as villains with AI input, and a
 * coroutine has EnemyManager initialize each one once it has loaded. ActivateEnemy later takes a
 * free container from the model's pool, waits for it, binds it to the spawn point and activates it
 * through EnemyManager. Preloads and activations are broadcast through NetworkEnemyLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyLoader : SimpleSingleton<EnemyLoader>
{
    public AEntityContainer EnemyEntityContainerPrefab;

    public Transform EnemyHolder;


    Dictionary<int, CustomPoolSystem> PoolForEnemyID = new Dictionary<int, CustomPoolSystem>();

    /// <summary>
    /// Counts preload requests per model ID since the last map load. The count is compared with the
    /// pool size to decide whether another container is needed.
    /// </summary>
    public Dictionary<int, int> PreloadNeededForEnemyID = new Dictionary<int, int>();

    public void OnBattleMapLoaded()
    {
        // Only the counters reset; pools and their containers stay, so the next map's requests are
        // first met by containers already built.
        PreloadNeededForEnemyID.Clear();
    }

    private EntityLoadOperation PreloadEnemy(Models.BattleCharacterModel enemyCharacter )
    {
        // Prefab should have a monobehaviour script with Awake loading AssetBundles
        var inst = GameObject.Instantiate(EnemyEntityContainerPrefab.gameObject);


        inst.transform.SetParent(EnemyHolder);

        AEntityContainer enemyContainer = inst.GetComponent<EntityContainer>();

        enemyContainer.gameObject.AddMissingComponent<EntityContainer_Enemy>();

        enemyContainer.SetFaction(AEntityContainer.Factions.Villains);
        enemyContainer.Loader.SetAsleep(true);

        enemyContainer.Loader.LoadEntity(enemyCharacter);

        // Loading may still be running. The returned operation reports done once the entity
        // controller has loaded.
        return new EntityLoadOperation(enemyContainer);
    }

    public EntityLoadOperationEx GetFreeEnemyContainer(int modelID)
    {
        CustomPoolSystem pool = null;
        // Returns null with an error when no preload has created a pool for this model.
        if (!PoolForEnemyID.TryGetValue(modelID, out pool))
        {
            Debug.LogError("No pool found for enemy id " + modelID);
            return null;
        }

        return pool.Get();
    }

    public EntityLoadOperationEx PreloadEnemy(SpawnPoint_Enemy spawnPoint)
    {
        // Only the master client preloads; other clients get null.
        if (!NetworkManager.IsMasterClient)
            return null;

        int level = 1;

        // The enemy level follows the selected quest's level, and defaults to 1 without one.
        if (MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel != null &&
        MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest != null)
        {
            level = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.SelectedQuest.level;
        }

        return PreloadEnemy(spawnPoint.ModelId, level, false);
    }

    public EntityLoadOperationEx PreloadEnemy(int modelID, int level)
    {
        return PreloadEnemy(modelID, level, false);
    }

    private IEnumerator PreloadEnemyInternal_IE(AEntityContainer entityContainer, EntityLoadOperation loadOp , EntityLoadOperationEx loadOpEx )
    {
        // Waits frames until the entity controller has loaded, then lets EnemyManager initialize
        // it. Only after that does the extended operation count as initialized.
        if (!loadOp.IsDone())
        {
            yield return loadOp; // Could be scaled by simple optimizations
        }

        SimpleSingleton<EnemyManager>.GetInstance.InitializeEnemyContainer(entityContainer);

        loadOpEx.SetInitialized();
    }

    public EntityLoadOperationEx PreloadEnemy(int modelID, int level, bool ignorePoolLimit)
    {
        EntityLoadOperationEx op = null;

        // Count how many interest instance are waiting to spawn
        int preloadNeed = 0;
        // Example: the first request for a model sets the need to 1, creates an empty pool and
        // builds one container. A second request raises the need to 2 against a count of 1, so
        // another container is built. After OnBattleMapLoaded, the need restarts at 1, so a pool
        // that already holds two containers returns null.
        if( PreloadNeededForEnemyID.ContainsKey(modelID)  )
        {
            preloadNeed = PreloadNeededForEnemyID[modelID] + 1;
            PreloadNeededForEnemyID[modelID] = preloadNeed;
        }
        else
        {
            preloadNeed = 1;
            PreloadNeededForEnemyID.Add(modelID, 1);
        }

        CustomPoolSystem pool = null;
        if( !PoolForEnemyID.TryGetValue(modelID, out pool) )
        {
            // A new pool is registered even if the model lookup below fails.
            pool = new CustomPoolSystem(modelID, level);
            PoolForEnemyID.Add(modelID, pool);
        }
        else
        {
            // if there are already more containers than needed
            if (preloadNeed <= pool.GetCount() )
            {
                return null;
            }

            // Past the cap of 7 containers, only callers passing ignorePoolLimit, such as the
            // pool's runtime fallback, may add more.
            if (!ignorePoolLimit && pool.GetCount() >= CustomPoolSystem.PoolMaxCount)
            {
                // No need to proceed more enemies.
                return null;
            }
        }


        Models.BattleCharacterModel battleCharacter = Models.MasterData_Enemies.GetBattleEnemyModel(modelID, level);
        if( battleCharacter != null)
        {

            // Broadcast intentions. Useful to synchronize character switching,
            // so an incoming switch won't override a preloaded character.
            SimpleSingleton<NetworkEnemyLoader>.GetInstance.BroadcastEntityPreload(battleCharacter);

            EntityLoadOperation loadOp = PreloadEnemy(battleCharacter);

            AEntityContainer entityContainer = loadOp.GetResult();
            if (entityContainer != null)
            {
                // The container is pooled at once, while loading still runs; callers wait on the
                // returned operation before using it.
                pool.AddElementToPool(entityContainer);

                entityContainer.Input.SetAsAI();

                op = new EntityLoadOperationEx( entityContainer );
                StartCoroutine(PreloadEnemyInternal_IE(entityContainer, loadOp, op ));
            }
        }
        else
        {
            Debug.LogError("No enemy character model for ID : " + modelID + " on map : " + SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapName);
        }


        return op;
    }

    private IEnumerator ActivateEnemy_IE(SpawnPoint_Enemy spawnPoint)
    {
        // This may build a new container at runtime when none is free. It is null when no pool
        // exists for the model.
        EntityLoadOperationEx entityContainerLoader = GetFreeEnemyContainer(spawnPoint.ModelId);

        if (entityContainerLoader != null)
        {
            if (!entityContainerLoader.IsDone())
            {
                yield return entityContainerLoader;
            }

            AEntityContainer entityContainer = entityContainerLoader.GetResult();
            if (entityContainer != null)
            {
                spawnPoint.RegisterEnemy(entityContainer);

                entityContainer.Loader.SetSpawnPoint(spawnPoint.transform);

                bool calledActivation = SimpleSingleton<EnemyManager>.GetInstance.ActivateEnemy(entityContainer, spawnPoint.IsEssential);
                // Activation is broadcast only when EnemyManager reports that it was called.
                if( calledActivation )
                    SimpleSingleton<NetworkEnemyLoader>.GetInstance.BroadcastEntityActivation(entityContainer);
            }
        }
        else
        {
            Debug.LogError("No entity available from pool for enemy id : " + spawnPoint.ModelId);
        }
    }

    public Coroutine ActivateEnemy( SpawnPoint_Enemy spawnPoint)
    {
        // Non-master clients get null and start nothing.
        if (!NetworkManager.IsMasterClient)
            return null;

        return StartCoroutine(ActivateEnemy_IE(spawnPoint));
    }
}
