/*
 * Drives one entity each frame by input type and the battle's player input mode. Update does
 * nothing unless CanAct holds. In Manual the local hero walks along the drag. Network entities and
 * manual players stop there. AI entities, and every Player-typed entity in Auto, use the first
 * usable skill in list order. Otherwise the entity tries to attack the closest opponent and steps
 * toward it when the attack is refused. A tap comes through the action panel's release event,
 * which is subscribed while the component is enabled.
 */
using UnityEngine;

/// <summary>
/// Who drives an entity: the player (acting alone in SemiAuto and Auto), the AI, or the network. Under AI the
/// entity walks to the closest opponent and attacks it; in Auto it also uses its skills. In Manual the local player's
/// hero walks along a drag of the action panel, as seen through the battle camera, and a tap attacks the closest enemy.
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
    // A drag shorter than this (cm) is a tap.
    private const float DragDeadZone = 0.5f;

    private AEntityContainer container;
    private EntityCommandController commandController;

    public InputTypes InputType { get; private set; }

    public EntityContainer_Input Input
    {
        // Null until the container holds an entity.
        get { return container != null && container.Entity != null ? this : null; }
    }

    public EntityContainer_Input NetworkInput
    {
        get { return this; }
    }

    public EntityCommandController CommandController
    {
        // Built on first use with the entity the container holds at that moment, then kept.
        get { return commandController ?? (commandController = new EntityCommandController(container.Entity)); }
    }

    private void Awake()
    {
        // The container sits on the same GameObject; Awake runs before OnEnable and Update use it.
        container = GetComponent<AEntityContainer>();
    }

    private void OnEnable()
    {
        InputManager.GetInstance.ActionPanel.OnRelease += OnReleaseActionPanel;
    }

    private void OnDisable()
    {
        // Unsubscribes only while an InputManager instance exists.
        if (InputManager.HasInstance())
        {
            InputManager.GetInstance.ActionPanel.OnRelease -= OnReleaseActionPanel;
        }
    }

    public void SetAsAI() { InputType = InputTypes.AI; }
    public void SetAsNetwork() { InputType = InputTypes.Network; }
    public void SetAsPlayer() { InputType = InputTypes.Player; }

    public void ResetTransformView()
    {
    }

    public void DoSkill(int skillIndex, int animationID, bool isChain)
    {
        // The local player's skill offers the partner's chain; the chained skill offers none.
        if (CommandController.DoSkill(container.Entity.SkillController.GetSkillForIndex(skillIndex)) && !isChain && container == PlayerManager.GetInstance.MyPlayer)
        {
            FindObjectOfType<SkillUIManager>().DisplayChainChange();
        }
    }

    private bool IsManual
    {
        // All three must hold: Player-typed, battle in Manual mode, and this container is the
        // local player's.
        get { return InputType == InputTypes.Player && BattleGameManager.GetInstance.CurrentInputType == BattleGameManager.PlayerInputTypes.Manual && container == PlayerManager.GetInstance.MyPlayer; }
    }

    private bool CanAct
    {
        // A non-null CurrentCommand means an action is still running, so no new action starts
        // until it ends.
        get { return container.IsValid() && BattlePhaseManager.GetInstance.IsInBattle && !container.Entity.AbilityController.IsStunned && CommandController.CurrentCommand == null; }
    }

    private void OnReleaseActionPanel()
    {
        // Only a short release counts. A 0.3 cm drag is at or under 0.5 and attacks the closest
        // enemy; a 2 cm drag does nothing here, because walking happens in Update.
        if (IsManual && CanAct && InputManager.GetInstance.ActionPanel.InputDirectionInCentimeters.magnitude <= DragDeadZone)
        {
            EntityController target = EnemyManager.GetInstance.GetClosestEnemyFromPos(container.Entity.LocalTransform.position);
            if (target != null)
            {
                CommandController.TryAttack(target);
            }
        }
    }

    private void WalkAlongDrag(EntityController entity)
    {
        InputManager.InputPanel panel = InputManager.GetInstance.ActionPanel;
        Vector3 drag = panel.InputDirectionInCentimeters;
        if (panel.IsPressed && drag.magnitude > DragDeadZone)
        {
            Transform view = BattleCameraController.GetInstance.transform;
            // Drag x maps to the camera's right and drag y to its forward. Zeroing y keeps a
            // tilted camera from lifting the entity. Normalizing makes speed independent of drag
            // length: at 60 fps each frame moves 3/60 = 0.05.
            Vector3 direction = view.right * drag.x + view.forward * drag.y;
            direction.y = 0f;
            entity.LocalTransform.position += direction.normalized * MoveSpeed * Time.deltaTime;
        }
    }

    private void Update()
    {
        EntityController entity = container.Entity;
        if (!CanAct)
        {
            return;
        }
        var inputType = BattleGameManager.GetInstance.CurrentInputType;
        if (IsManual)
        {
            WalkAlongDrag(entity);
        }
        // Manual players and network entities never reach the automatic skills or attacks below.
        if (InputType == InputTypes.Network || (InputType == InputTypes.Player && inputType == BattleGameManager.PlayerInputTypes.Manual))
        {
            return;
        }
        // One action per frame: the first usable skill by index is used and the frame ends. In
        // SemiAuto a Player-typed entity skips this and only attacks.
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
        // Heroes seek enemies; any other faction seeks heroes.
        EntityController target = container.Faction == AEntityContainer.Factions.Heroes
            ? EnemyManager.GetInstance.GetClosestEnemyFromPos(position)
            : PlayerManager.GetInstance.GetClosestHeroFromPos(position);
        if (target != null && !CommandController.TryAttack(target))
        {
            Vector3 toTarget = target.LocalTransform.position - position;
            // Min stops the step at the target: with 0.02 left and a step of 0.05, it moves 0.02.
            // When it stands exactly on the target, normalized is zero and it does not move.
            entity.LocalTransform.position = position + toTarget.normalized * Mathf.Min(MoveSpeed * Time.deltaTime, toTarget.magnitude);
        }
    }
}
