/*
 * Turns a passive skill's value into an ATK bonus. When IsFactor accepts the value it becomes
 * factor_ATK; otherwise it becomes bonus_ATK.
 */
using Models;

/// <summary>
/// Passive effect 3: raises ATK.
/// </summary>
public class PassiveEffect_ATKUp : APassiveEffect
{
    public override ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, float value)
    {
        ParametersBonus bonus = default(ParametersBonus);
        if (IsFactor(value))
        {
            bonus.factor_ATK = value;
        }
        else
        {
            // The cast truncates, so 12.7 gives a flat bonus of 12.
            bonus.bonus_ATK = (int)value;
        }
        return bonus;
    }
}
