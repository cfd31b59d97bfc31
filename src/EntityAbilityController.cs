namespace Mechanics.Abilities
{
    /// <summary>
    /// What an entity may do now; a skill lock or a stun stops its skills.
    /// </summary>
    public class EntityAbilityController
    {
        private readonly EntityController entity;

        public event System.Action OnUpdateSkillLock;

        public EntityAbilityController(EntityController entity)
        {
            this.entity = entity;
        }

        public bool CanUseSkill
        {
            get { return !entity.PassiveController.HasEffect(PassiveEffectData.PassiveEffects.SkillLock) && !IsStunned; }
        }

        public bool IsStunned
        {
            get { return entity.PassiveController.HasEffect(PassiveEffectData.PassiveEffects.Stun); }
        }

        public void Refresh()
        {
            if (OnUpdateSkillLock != null)
            {
                OnUpdateSkillLock();
            }
        }
    }
}
