/*
 * Answers ownership questions and sends damage to other clients. Offline, IsMine is true and
 * IsSynced false. Online, only the master client counts as owner, and an entity is synced only
 * when its container has a positive ViewID. The two damage senders call an RPC on the container's
 * PhotonView for all other clients. Entities are passed by their containers' ViewIDs.
 */
using UnityEngine;

namespace Scenes.BattleMain
{
    /// <summary>
    /// Who owns an entity on the network. Offline every entity is local and never synced, so no action is sent.
    /// Online the master has the authority (DamageManager.HasAuthority) and sends the damage it decides to the others
    /// on the entity's view; the other actions are not sent.
    /// </summary>
    public class EntityNetworkController
    {
        private readonly EntityController entity;

        public EntityNetworkController(EntityController entity)
        {
            this.entity = entity;
        }

        public bool IsMine { get { return !NetworkManager.IsConnected || NetworkManager.IsMasterClient; } }
        /// <summary>
        /// A ViewID of 0 or less means the entity is not synced even while connected.
        /// </summary>
        public bool IsSynced { get { return NetworkManager.IsConnected && entity.Container.ViewID > 0; } }
        /// <summary>
        /// Villains are scene objects; heroes are not.
        /// </summary>
        public bool IsSceneObject { get { return entity.Container.Faction == AEntityContainer.Factions.Villains; } }
        /// <summary>
        /// The same as IsMine: ownership and local control coincide.
        /// </summary>
        public bool IsLocallyControlled { get { return IsMine; } }

        public void SendAction_DoDamage(int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack, EntityController target)
        {
            // The target goes out as its ViewID, so receivers find it by view. A PhotonView must
            // be on this container.
            entity.Container.GetComponent<PhotonView>().RPC("RPC_DoDamage", PhotonTargets.Others, target.Container.ViewID, damage, isCriticalHit, isGuarded, isSmashAttack);
        }

        public void SendAction_ReceiveDamage(EntityController from, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
        {
            // Sent on this, the receiving entity's view; from.Container.ViewID names the attacker.
            entity.Container.GetComponent<PhotonView>().RPC("RPC_ReceiveDamage", PhotonTargets.Others, from.Container.ViewID, damage, isCriticalHit, isGuarded, isSmashAttack);
        }

        public void SendAction_DoHeal(int heal, EntityController target) { }
        public void SendAction_ReceiveHeal(EntityController from, int heal) { }
        public void SendAction_DoSPDamage(int spDamage, EntityController target) { }
        public void SendAction_ReceiveSPDamage(EntityController from, int spDamage) { }
        public void SendAction_DoSPHeal(int spHeal, EntityController target) { }
        public void SendAction_ReceiveSPHeal(EntityController from, int spHeal) { }
        public void SendAction_DoPoiseDamage(int poise, EntityController target) { }
        public void SendAction_ReceivePoiseDamage(EntityController from, int poise) { }
        public void SendAction_DoStun(EntityKnockbackController.KnockbackTypes type, Vector3 direction, float force, EntityController target) { }
        public void SendAction_ReceiveStun(EntityController from, EntityKnockbackController.KnockbackTypes type, Vector3 direction, float force) { }
        public void SendAction_DoStatusChange(PassiveEffectData.PassiveEffects effect, float effectTime, float tickTime, float value, EntityController target) { }
        public void SendAction_ReceiveStatusChange(EntityController from, PassiveEffectData.PassiveEffects effect, float effectTime, float tickTime, float value) { }
    }
}
