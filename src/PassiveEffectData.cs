using System.Collections.Generic;

/// <summary>
/// The status effects a hit or a passive can put on an entity.
/// </summary>
public class PassiveEffectData
{
    public enum PassiveEffects
    {
        None,
        Poison,
        Burn,
        Acid,
        Stun,
        SkillLock,
        RegenHP,
        ForcedSwitch,
        PassiveResist_SPDamage
    }

    // The stat effects of the passive skill effect types (MasterData_PassiveSkillEffect.effect_type), shown in the details.
    public static readonly Dictionary<int, System.Type> GetEffectTypeForId = new Dictionary<int, System.Type>
    {
        { 1, typeof(PassiveEffect_HPUp) }, { 3, typeof(PassiveEffect_ATKUp) }, { 4, typeof(PassiveEffect_DEFUp) }
    };

    // Bad effects that invincibility blocks.
    public static readonly List<PassiveEffects> InvincibilityIgnoreEffects = new List<PassiveEffects>
    {
        PassiveEffects.Poison, PassiveEffects.Burn, PassiveEffects.Acid, PassiveEffects.Stun, PassiveEffects.SkillLock, PassiveEffects.ForcedSwitch
    };

    public static readonly List<PassiveEffects> DamageOverTimeEffects = new List<PassiveEffects>
    {
        PassiveEffects.Poison, PassiveEffects.Burn, PassiveEffects.Acid
    };
}
