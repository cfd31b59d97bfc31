/*
 * Tracks status effects by type, at most one running instance each. Launching an effect replaces
 * any running one of that type with fresh timers. Update counts down every entry. At each TickTime
 * interval RegenHP heals the entity and damage-over-time effects deal it absolute damage; other
 * effects only expire. The ability controller is refreshed whenever an effect is added or removed.
 */
using System.Collections.Generic;

namespace Scenes.BattleMain
{
    /// <summary>
    /// The status effects running on an entity; damage and heal over time tick by their tick time.
    /// </summary>
    public class EntityPassiveController
    {
        private class RunningEffect
        {
            public float TimeLeft, TickTime, NextTick, Value;
        }

        private readonly EntityController entity;
        private readonly Dictionary<PassiveEffectData.PassiveEffects, RunningEffect> effects = new Dictionary<PassiveEffectData.PassiveEffects, RunningEffect>();

        public EntityPassiveController(EntityController entity)
        {
            this.entity = entity;
        }

        public bool HasPassiveResist(PassiveEffectData.PassiveEffects effect)
        {
            return effects.ContainsKey(effect);
        }

        public bool HasEffect(PassiveEffectData.PassiveEffects effect)
        {
            return effects.ContainsKey(effect);
        }

        public void LaunchPassiveEffect(PassiveEffectData.PassiveEffects effect, float effectTime, float tickTime, float effectValue)
        {
            // NextTick starts at the full tickTime, so the first heal or damage comes one interval
            // after launch, not at once.
            effects[effect] = new RunningEffect { TimeLeft = effectTime, TickTime = tickTime, NextTick = tickTime, Value = effectValue };
            entity.AbilityController.Refresh();
        }

        public void Update(float deltaTime)
        {
            // The loop walks a copy, so entries can be removed during it. An effect launched
            // during the loop is not visited this frame.
            foreach (var pair in new List<KeyValuePair<PassiveEffectData.PassiveEffects, RunningEffect>>(effects))
            {
                RunningEffect run = pair.Value;
                run.TimeLeft -= deltaTime;
                run.NextTick -= deltaTime;
                // A tickTime of 0, as for the knockback stun, never ticks. With tickTime 1 and
                // frames of 0.4, NextTick goes 0.6, 0.2, -0.2: it ticks, then resets to 0.8. At
                // most one tick falls in each frame.
                if (run.TickTime > 0f && run.NextTick <= 0f)
                {
                    run.NextTick += run.TickTime;
                    if (pair.Key == PassiveEffectData.PassiveEffects.RegenHP)
                    {
                        // The value is cut to an int, so 2.9 heals 2.
                        SimpleSingleton<DamageManager>.GetInstance.DoHeal(entity, entity, (int)run.Value);
                    }
                    else if (PassiveEffectData.DamageOverTimeEffects.Contains(pair.Key))
                    {
                        SimpleSingleton<DamageManager>.GetInstance.DoDamageAbsolute(entity, entity, (int)run.Value);
                    }
                }
                // Expiry is checked after the tick, so a tick due in the effect's last frame still
                // lands.
                if (run.TimeLeft <= 0f)
                {
                    effects.Remove(pair.Key);
                    entity.AbilityController.Refresh();
                }
            }
        }
    }
}
