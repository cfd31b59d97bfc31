/*
 * Turns a passive skill's value into a DEF bonus. When IsFactor accepts the value it becomes
 * factor_DEF; otherwise it becomes bonus_DEF.
 */
using Models;

/// <summary>
/// Passive effect 4: raises DEF.
/// </summary>
public class PassiveEffect_DEFUp : APassiveEffect
{
    public override ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, float value)
    {
        ParametersBonus bonus = default(ParametersBonus);
        if (IsFactor(value))
        {
            bonus.factor_DEF = value;
        }
        else
        {
            // The cast truncates, so 12.7 gives a flat bonus of 12.
            bonus.bonus_DEF = (int)value;
        }
        return bonus;
    }
}
