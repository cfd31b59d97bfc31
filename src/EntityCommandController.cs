using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an entity's actions one at a time: a basic attack or a skill with its cut-ins and hits.
/// </summary>
public class EntityCommandController
{
    public enum PlayerActions
    {
        Attack,
        Skill
    }

    public class Command
    {
        public PlayerActions playerAction;
    }

    private const float AttackRange = 1.5f, AttackTime = 1f;

    private readonly EntityController entity;

    /// <summary>
    /// Null means idle, and only one command runs at a time.
    /// </summary>
    public Command CurrentCommand { get; private set; }

    public EntityCommandController(EntityController entity)
    {
        this.entity = entity;
    }

    public bool TryAttack(EntityController target)
    {
        // The attack is refused while a command runs or when the target is farther than
        // AttackRange (1.5).
        if (CurrentCommand != null || (target.LocalTransform.position - entity.LocalTransform.position).magnitude > AttackRange)
        {
            return false;
        }
        entity.StartCoroutine(Run_IE(PlayerActions.Attack, Attack_IE(target)));
        return true;
    }

    public bool DoSkill(SkillTimer skill)
    {
        if (CurrentCommand == null && skill != null && skill.CanBeUsed)
        {
            entity.StartCoroutine(Run_IE(PlayerActions.Skill, Skill_IE(skill)));
            return true;
        }
        return false;
    }

    private IEnumerator Run_IE(PlayerActions action, IEnumerator body)
    {
        // This is set before the body runs, so a second attack or skill in the same frame is
        // refused. It is cleared only after the body, including its waits, has ended.
        CurrentCommand = new Command { playerAction = action };
        yield return body;
        CurrentCommand = null;
    }

    private IEnumerator Attack_IE(EntityController target)
    {
        // The attack deals damage at factor 1 and knockback 10, then locks the entity for
        // AttackTime (1 s).
        DamageManager.GetInstance.DoDamage(entity, target, 1f, false);
        DamageManager.GetInstance.DoKnockback(entity, target, 10, 1f);
        yield return new WaitForSeconds(AttackTime);
    }

    private IEnumerator Skill_IE(SkillTimer skill)
    {
        var characteristics = entity.CharacteristicsController;
        characteristics.IsInSkillExecution = true;
        // SP is spent before the cut-ins, while the hits land only after them.
        characteristics.SubSP(skill.SP);
        // Only heroes play cut-ins; other factions hit at once.
        if (entity.Container.Faction == AEntityContainer.Factions.Heroes)
        {
            yield return BattleCutInManager.GetInstance.PlaySkillCutIn(entity);
            yield return BattleCutInManager.GetInstance.PlaySkillNameCutIn(skill);
        }
        foreach (var enemy in Opponents())
        {
            // Each valid opponent within the skill's range at that moment is hit.
            if (enemy.IsValid() && (enemy.Entity.LocalTransform.position - entity.LocalTransform.position).magnitude <= skill.SkillData.range)
            {
                DamageManager.GetInstance.DoDamage(entity, enemy.Entity, skill.SkillData.damage_factor, false);
            }
        }
        // The charge restarts only after the hits.
        skill.StartCharge();
        characteristics.IsInSkillExecution = false;
    }

    private System.Collections.Generic.List<AEntityContainer> Opponents()
    {
        if (entity.Container.Faction == AEntityContainer.Factions.Heroes)
        {
            // A copy, so the loop runs over a fixed list even if Enemies changes as damage lands.
            return new System.Collections.Generic.List<AEntityContainer>(EnemyManager.GetInstance.Enemies);
        }
        return PlayerManager.GetInstance.GetHeroes();
    }
}
