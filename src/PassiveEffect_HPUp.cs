/*
 * Turns a passive skill's value into an HP bonus. When IsFactor accepts the value it becomes
 * factor_HP; otherwise it becomes bonus_HP.
 */
using Models;

/// <summary>
/// Passive effect 1: raises HP.
/// </summary>
public class PassiveEffect_HPUp : APassiveEffect
{
    public override ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, float value)
    {
        ParametersBonus bonus = default(ParametersBonus);
        if (IsFactor(value))
        {
            bonus.factor_HP = value;
        }
        else
        {
            // The cast truncates, so 12.7 gives a flat bonus of 12.
            bonus.bonus_HP = (int)value;
        }
        return bonus;
    }
}
