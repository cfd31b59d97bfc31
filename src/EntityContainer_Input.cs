using UnityEngine;

/// <summary>
/// Who drives an entity: the player (acting alone in SemiAuto and Auto), the AI, or the network. Under AI the
/// entity walks to the closest opponent and attacks it; in Auto it also uses its skills.
/// </summary>
public class EntityContainer_Input : MonoBehaviour
{
    public enum InputTypes
    {
        Player,
        AI,
        Network
    }

    private const float MoveSpeed = 3f;

    private AEntityContainer container;
    private EntityCommandController commandController;

    public InputTypes InputType { get; private set; }

    public EntityContainer_Input Input
    {
        get { return container != null && container.Entity != null ? this : null; }
    }

    public EntityContainer_Input NetworkInput
    {
        get { return this; }
    }

    public EntityCommandController CommandController
    {
        get { return commandController ?? (commandController = new EntityCommandController(container.Entity)); }
    }

    private void Awake()
    {
        container = GetComponent<AEntityContainer>();
    }

    public void SetAsAI() { InputType = InputTypes.AI; }
    public void SetAsNetwork() { InputType = InputTypes.Network; }
    public void SetAsPlayer() { InputType = InputTypes.Player; }

    public void ResetTransformView()
    {
    }

    public void DoSkill(int skillIndex, int animationID, bool isChain)
    {
        CommandController.DoSkill(container.Entity.SkillController.GetSkillForIndex(skillIndex));
    }

    private void Update()
    {
        EntityController entity = container.Entity;
        if (!container.IsValid() || !BattlePhaseManager.GetInstance.IsInBattle || entity.AbilityController.IsStunned || CommandController.CurrentCommand != null)
        {
            return;
        }
        var inputType = BattleGameManager.GetInstance.CurrentInputType;
        if (InputType == InputTypes.Network || (InputType == InputTypes.Player && inputType == BattleGameManager.PlayerInputTypes.Manual))
        {
            return;
        }
        if (InputType == InputTypes.AI || inputType == BattleGameManager.PlayerInputTypes.Auto)
        {
            var skills = entity.SkillController.ActiveSkillList;
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i].CanBeUsed)
                {
                    DoSkill(i, skills[i].SkillData.AnimationID, false);
                    return;
                }
            }
        }
        Vector3 position = entity.LocalTransform.position;
        EntityController target = container.Faction == AEntityContainer.Factions.Heroes
            ? EnemyManager.GetInstance.GetClosestEnemyFromPos(position)
            : PlayerManager.GetInstance.GetClosestHeroFromPos(position);
        if (target != null && !CommandController.TryAttack(target))
        {
            Vector3 toTarget = target.LocalTransform.position - position;
            entity.LocalTransform.position = position + toTarget.normalized * Mathf.Min(MoveSpeed * Time.deltaTime, toTarget.magnitude);
        }
    }
}
