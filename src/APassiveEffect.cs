using Models;

/// <summary>
/// A passive skill effect; the stat ones add to the stats a card shows. A value below 1 is a factor, else a flat bonus.
/// </summary>
public abstract class APassiveEffect
{
    public struct ParametersBonus
    {
        public int bonus_HP;
        public int bonus_SP;
        public int bonus_ATK;
        public int bonus_DEF;
        public float factor_HP;
        public float factor_SP;
        public float factor_ATK;
        public float factor_DEF;

        public static ParametersBonus operator +(ParametersBonus a, ParametersBonus b)
        {
            a.bonus_HP += b.bonus_HP;
            a.bonus_SP += b.bonus_SP;
            a.bonus_ATK += b.bonus_ATK;
            a.bonus_DEF += b.bonus_DEF;
            a.factor_HP += b.factor_HP;
            a.factor_SP += b.factor_SP;
            a.factor_ATK += b.factor_ATK;
            a.factor_DEF += b.factor_DEF;
            return a;
        }
    }

    public abstract ParametersBonus GetParameterBonusForData(PlayerCharacterModel characterModel, float value);

    /// <summary>
    /// The bonus of all the character's passive skill effects, as its details and the battle apply it.
    /// </summary>
    public static ParametersBonus GetParametersBonus(PlayerCharacterModel characterModel)
    {
        ParametersBonus bonus = default(ParametersBonus);
        for (int i = 0; i < characterModel.PassiveSkills.Count; i++)
        {
            for (int j = 0; j < characterModel.PassiveSkills[i].SkillEffects.Count; j++)
            {
                MasterData_PassiveSkillEffect masterData_PassiveSkillEffect = characterModel.PassiveSkills[i].SkillEffects[j];
                System.Type value = null;
                // Effect ids with no registered type add nothing.
                bool num = PassiveEffectData.GetEffectTypeForId.TryGetValue(masterData_PassiveSkillEffect.EffectType, out value);
                if (num)
                {
                    // A fresh instance per effect. Only its bonus result is kept.
                    APassiveEffect aPassiveEffect = System.Activator.CreateInstance(value) as APassiveEffect;
                    bonus += aPassiveEffect.GetParameterBonusForData(characterModel, masterData_PassiveSkillEffect.effect_value);
                }
            }
        }
        return bonus;
    }

    protected static bool IsFactor(float value)
    {
        return value < 1f;
    }
}
