/*
 * Builds a battle entity under a pooled container and moves that container in and out of the pool.
 * LoadEntity adds a new EntityController object under the container, initializes it from the model
 * and stores it as the container's entity. SetAsleep and WakeUp switch the container's active
 * state and keep IsAvailableToPool in step with it. WakeUp brings a dead entity back with the
 * model kept from LoadEntity, then moves it to the spawn point if one was set.
 */
using Models;
using UnityEngine;

namespace Scenes.BattleMain
{
    /// <summary>
    /// Builds the entity of a container from its character model and puts it to sleep or wakes it.
    /// </summary>
    public class EntityContainerLoader
    {
        private readonly AEntityContainer container;
        private Transform spawnPoint;

        public BattleCharacterModel ModelCharacter { get; private set; }

        public bool IsEntityControllerLoaded { get; private set; }

        public bool IsAvailableToPool { get; set; }

        public EntityContainerLoader(AEntityContainer container)
        {
            this.container = container;
        }

        public void LoadEntity(BattleCharacterModel model)
        {
            ModelCharacter = model;
            var entity = new GameObject(model.name).AddComponent<EntityController>();
            // Passing false keeps the new object's default local transform, so the entity starts
            // at the container's origin.
            entity.transform.SetParent(container.transform, false);
            entity.Initialize(container, model);
            container.Entity = entity;
            IsEntityControllerLoaded = true;
        }

        public void SetSpawnPoint(Transform point)
        {
            spawnPoint = point;
        }

        /// <summary>
        /// Asleep, the container is free for the pool again.
        /// </summary>
        public void SetAsleep(bool asleep)
        {
            container.gameObject.SetActive(!asleep);
            IsAvailableToPool = asleep;
        }

        public void WakeUp()
        {
            // Initialize replaces every sub-controller, including the death controller, so IsDead
            // is false again and a pending unspawn from the old death no longer matches.
            if (container.Entity != null && container.Entity.DeathController.IsDead)
            {
                container.Entity.Initialize(container, ModelCharacter);
            }
            if (spawnPoint != null && container.Entity != null)
            {
                container.Entity.WarpToPosition(spawnPoint.position, spawnPoint.forward);
            }
            container.gameObject.SetActive(true);
            IsAvailableToPool = false;
        }
    }
}
