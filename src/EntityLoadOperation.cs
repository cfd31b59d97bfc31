/*
 * Hands out pooled enemy containers and exposes their loading as objects that a Unity coroutine
 * can yield on. CustomPoolSystem returns a free pooled container, or asks EnemyLoader to build one
 * past the pool cap when none is free. EntityLoadOperation reports done once the container's
 * entity controller has loaded. EntityLoadOperationEx also waits for an explicit SetInitialized
 * call and a loaded entity model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CustomPoolSystem
{
    public const int PoolMaxCount = 7;

    public List<AEntityContainer> elements = new List<AEntityContainer>();

    /// <summary>
    /// Kept so that the runtime fallback in Get can build an enemy of the same model and level.
    /// </summary>
    private int ModelID;
    private int Level;

	public CustomPoolSystem(int modelID, int level)
    {
        ModelID = modelID;
        Level = level;
    }

    public void AddElementToPool( AEntityContainer container )
    {
        elements.Add(container);
    }

    // Returns a load operation for a free pooled enemy, or generates a new one at runtime if none is free.
    public EntityLoadOperationEx Get( )
    {
        EntityLoadOperationEx inst = null;

        // Takes the first container whose loader is flagged available. The flag is cleared below,
        // so the next Get skips that container.
        AEntityContainer freeContainer = elements.Find(x => x.Loader.IsAvailableToPool );

        if( freeContainer == null )
        {
            string mapID = "unknown";
            if( ASingleton<BattleMapLoader>.HasInstance() )
            {
                mapID = SimpleSingleton<BattleMapLoader>.GetInstance.CurrentMapName;
            }

            Debug.LogError(string.Format( "No more enemies available in pool ! generating at runtime... (mapID : {0})", mapID ));

            inst = SimpleSingleton<EnemyLoader>.GetInstance.PreloadEnemy(ModelID, Level, true);
            freeContainer = inst.GetResult();
        }
        else
        {
            inst = new EntityLoadOperationEx(freeContainer);
            // Reused containers skip the EnemyManager initialization coroutine, so the operation
            // is marked initialized immediately.
            inst.SetInitialized();
        }

        freeContainer.Loader.IsAvailableToPool = false;

        return inst;
    }

    public int GetCount()
    {
        return elements.Count;
    }
}


/// <summary>
///  A dumb custom IEnumerator that can be yield by coroutine/unity mecanisms.
///  The operations/methods is not really finished nor properly operational.
/// </summary>
public class EntityLoadOperation : System.Collections.IEnumerator
{
    protected AEntityContainer result;

    public EntityLoadOperation(AEntityContainer container)
    {
        result = container;
    }

    public object Current
    {
        get
        {
            return null;
        }
    }

    // IEnumerator
    public bool MoveNext()
    {
        // Unity keeps resuming the coroutine each frame while this returns true, so yielding this
        // object waits until IsDone.
        return !IsDone();
    }

    // IEnumerator
    public void Reset()
    {
    }

    public virtual AEntityContainer GetResult()
    {
        return result;
    }

    // Called by Unity
    public virtual bool IsDone()
    {
        return result.Loader.IsEntityControllerLoaded;
    }
}

public class EntityLoadOperationEx : EntityLoadOperation
{
    private bool isInitialized;

    public EntityLoadOperationEx(AEntityContainer container) : base(container)
    {

    }

    public void SetInitialized()
    {
        isInitialized = true;
    }

    public override bool IsDone()
    {
        return isInitialized 
            && base.IsDone() 
            && result.Entity != null 
            && result.Entity.ModelLoader.IsLoaded;
    }
}
