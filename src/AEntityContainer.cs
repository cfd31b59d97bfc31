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
        // Every client gives the entity the same view, so the actions sent about it find it.
        PhotonView view = gameObject.AddMissingComponent<PhotonView>();
        view.viewID = viewID;
        view.ownerId = owner != null ? owner.ID : 0;
    }

    private static EntityController FindEntity(int viewID)
    {
        PhotonView view = PhotonView.Find(viewID);
        AEntityContainer container = view != null ? view.GetComponent<AEntityContainer>() : null;
        // Still waking up (its activation loads it over some frames) is found too.
        return container != null && container.Entity != null && container.Entity.IsValid(true) ? container.Entity : null;
    }

    // The damage this entity did, as the client that had the authority computed it.
    [PunRPC]
    private void RPC_DoDamage(int targetViewID, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
    {
        EntityController target = FindEntity(targetViewID);
        if (target != null)
        {
            target.CharacteristicsController.SubHP(Entity, damage, isCriticalHit, isGuarded, isSmashAttack);
        }
    }

    // The damage this entity received, as the client that had the authority computed it.
    [PunRPC]
    private void RPC_ReceiveDamage(int fromViewID, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
    {
        if (Entity != null && Entity.IsValid(true))
        {
            Entity.CharacteristicsController.SubHP(FindEntity(fromViewID), damage, isCriticalHit, isGuarded, isSmashAttack);
        }
    }

    public bool IsValid()
    {
        return this != null && Entity != null && Entity.IsValid();
    }
}
