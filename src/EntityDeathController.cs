/*
 * Settles an entity's death once. IsDead guards against repeats. A villain is reported defeated,
 * shows its drop effect and is destroyed after UnspawnDelay. A hero hands over to the next player
 * only if it is the active player of its deck. The class is not a MonoBehaviour, so the delayed
 * unspawn runs as a coroutine hosted on EnemyManager.
 */
using System.Collections;
using UnityEngine;

namespace Scenes.BattleMain
{
    /// <summary>
    /// An entity's death: a defeated enemy drops what the quest says and leaves; a fallen hero hands over to its partner.
    /// </summary>
    public class EntityDeathController
    {
        private const float UnspawnDelay = 1f;

        private readonly EntityController entity;

        public bool IsDead { get; private set; }
        public bool IsUnspawned { get; private set; }

        public EntityDeathController(EntityController entity)
        {
            this.entity = entity;
        }

        public void Die()
        {
            // A repeated call returns here, so the defeat report and drop happen only once.
            if (IsDead)
            {
                return;
            }
            IsDead = true;
            AEntityContainer container = entity.Container;
            if (container.Faction == AEntityContainer.Factions.Villains)
            {
                SimpleSingleton<EnemyManager>.GetInstance.SetEnemyDefeated(container);
                LaunchDrop();
                // The coroutine's host is EnemyManager, not the container, so deactivating the
                // container does not stop the unspawn.
                SimpleSingleton<EnemyManager>.GetInstance.StartCoroutine(Unspawn_IE(container));
            }
            else
            {
                // GetComponentInParent searches the container and its ancestors for the deck.
                PlayerDeck deck = container.GetComponentInParent<PlayerDeck>();
                if (deck != null && deck.ActivePlayer == container)
                {
                    deck.SwitchToNextPlayer(true);
                }
            }
        }

        private void LaunchDrop()
        {
            int drop;
            var drops = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.Data.EnemyDrops;
            // An enemy missing from the quest's drop table drops nothing.
            if (drops == null || !drops.TryGetValue(entity.ModelCharacter.data_id, out drop))
            {
                return;
            }
            Vector3 position = entity.LocalTransform.position;
            // A drop value of 1 gives the coin effect and 2 the common one. Any other value, 0 or
            // 3 for example, gives the rare one.
            if (drop == 1)
            {
                SimpleSingleton<BattleFXManager>.GetInstance.LaunchCoinDropFX(position);
            }
            else if (drop == 2)
            {
                SimpleSingleton<BattleFXManager>.GetInstance.LaunchCommonDropFX(position);
            }
            else
            {
                SimpleSingleton<BattleFXManager>.GetInstance.LaunchRareDropFX(position);
            }
        }

        private IEnumerator Unspawn_IE(AEntityContainer container)
        {
            yield return new WaitForSeconds(UnspawnDelay);
            // Set even when the destroy below is skipped.
            IsUnspawned = true;
            // A container put to sleep meanwhile may have been taken for another enemy, whose wake gave it a new death.
            if (entity.DeathController == this)
            {
                SimpleSingleton<EnemyManager>.GetInstance.DestroyEnemy(container);
            }
        }
    }
}
