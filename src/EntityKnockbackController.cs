using UnityEngine;

/// <summary>
/// Pushes an entity whose poise broke: back by the force, or stunned in place when there is no force.
/// </summary>
public class EntityKnockbackController
{
    public enum KnockbackTypes
    {
        NoKnockback,
        Stun,
        Knockback
    }

    private const float StunTime = 1f;

    private readonly EntityController entity;

    public EntityKnockbackController(EntityController entity)
    {
        this.entity = entity;
    }

    public KnockbackTypes DoKnockback(Vector3 direction, float force)
    {
        entity.CharacteristicsController.ResetPOISE();
        entity.PassiveController.LaunchPassiveEffect(PassiveEffectData.PassiveEffects.Stun, StunTime, 0f, 0f);
        if (force <= 0f)
        {
            return KnockbackTypes.Stun;
        }
        direction.y = 0f;
        entity.LocalTransform.position += direction.normalized * force;
        return KnockbackTypes.Knockback;
    }
}
