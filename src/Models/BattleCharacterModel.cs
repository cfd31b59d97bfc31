using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A fighter's figures for one battle: a hero from its card, an enemy from the enemy table.
    /// </summary>
    public class BattleCharacterModel
    {
        public int data_id, level, element_id, model_id, voice_id, hp, sp, atk, def;
        public string name;
        public MasterData_Card MasterCard;
        public List<int> skill_id = new List<int>();

        public static BattleCharacterModel FromCard(MasterData_Card card, int level)
        {
            var player = new PlayerCharacterModel(card, level, 1);
            return new BattleCharacterModel
            {
                data_id = card.card_id, level = level, element_id = card.element_id, model_id = card.model_id, voice_id = card.voice_id,
                hp = player.hp, sp = player.sp, atk = player.atk, def = player.def, name = card.card_name, MasterCard = card, skill_id = card.skill_id ?? new List<int>()
            };
        }
    }
}
