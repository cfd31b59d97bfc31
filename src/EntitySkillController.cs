using System.Collections.Generic;
using Models;

namespace Scenes.BattleMain
{
    /// <summary>
    /// The active skills of an entity, one timer each, in the order of the card's skills.
    /// </summary>
    public class EntitySkillController
    {
        public List<SkillTimer> ActiveSkillList = new List<SkillTimer>();

        public EntitySkillController(EntityController entity, BattleCharacterModel model)
        {
            for (int i = 0; i < model.skill_id.Count; i++)
            {
                ActiveSkillList.Add(new SkillTimer(entity, model.skill_id[i]));
            }
        }

        public SkillTimer GetSkillForIndex(int index)
        {
            return index >= 0 && index < ActiveSkillList.Count ? ActiveSkillList[index] : null;
        }

        public void Update(float deltaTime)
        {
            for (int i = 0; i < ActiveSkillList.Count; i++)
            {
                ActiveSkillList[i].Update(deltaTime);
            }
        }
    }
}
