using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A fighter's figures for one battle: a hero from its card, an enemy from the enemy table.
    /// </summary>
    [System.Serializable]
    public class BattleCharacterModel
    {
        public int data_id, level, element_id, model_id, voice_id, hp, sp, atk, def;
        public string name;
        [System.NonSerialized]
        public MasterData_Card MasterCard;
        public List<int> skill_id = new List<int>();

        public static BattleCharacterModel FromCard(MasterData_Card card, int level)
        {
            return FromCharacter(new PlayerCharacterModel(card, level, 1));
        }

        /// <summary>
        /// The figures the deck shows: the character's stats (gadgets, character level) with its passive skills' bonus,
        /// the flat bonus added before the factor applies.
        /// </summary>
        public static BattleCharacterModel FromCharacter(PlayerCharacterModel player)
        {
            var card = player.Card;
            var bonus = APassiveEffect.GetParametersBonus(player);
            return new BattleCharacterModel
            {
                data_id = card.card_id, level = player.level, element_id = card.element_id, model_id = card.model_id, voice_id = card.voice_id,
                hp = WithBonus(player.hp, bonus.bonus_HP, bonus.factor_HP), sp = WithBonus(player.sp, bonus.bonus_SP, bonus.factor_SP),
                atk = WithBonus(player.atk, bonus.bonus_ATK, bonus.factor_ATK), def = WithBonus(player.def, bonus.bonus_DEF, bonus.factor_DEF),
                name = card.card_name, MasterCard = card, skill_id = card.skill_id ?? new List<int>()
            };
        }

        private static int WithBonus(int stat, int flat, float factor)
        {
            return stat + flat + UnityEngine.Mathf.RoundToInt(factor * (stat + flat));
        }
    }
}
