using Scenes.BattleMain;
using UnityEngine;

/// <summary>
/// Root of a battle entity: its faction, its loader, its input and the entity it holds.
/// </summary>
public abstract class AEntityContainer : MonoBehaviour
{
    public enum Factions
    {
        Heroes,
        Villains
    }

    public Factions Faction { get; private set; }

    public EntityController Entity { get; set; }

    private EntityContainerLoader loader;

    public EntityContainerLoader Loader
    {
        get { return loader ?? (loader = new EntityContainerLoader(this)); }
    }

    public EntityContainer_Input Input
    {
        get { return gameObject.AddMissingComponent<EntityContainer_Input>(); }
    }

    public int ViewID { get; private set; }

    public void SetFaction(Factions faction)
    {
        Faction = faction;
    }

    public void SetOwner(PhotonPlayer owner, int viewID)
    {
        ViewID = viewID;
    }

    public bool IsValid()
    {
        return this != null && Entity != null && Entity.IsValid();
    }
}
