/*
 * Holds one fighter's sub-controllers and ticks them. Initialize creates every controller anew
 * from the container and model. A second call, as on wake-up, therefore resets death, running
 * effects and skill timers. While the entity is alive and the battle runs, Update advances
 * characteristics, then passive effects, then skills by the frame time. Type comes from the
 * container's faction, and Element is the model's element id cast to the card element enum.
 */
using Mechanics.Abilities;
using Models;
using Scenes.BattleMain;
using UnityEngine;

/// <summary>
/// A fighter of the battle (hero or enemy) and its parts; positions are on its transform.
/// </summary>
public class EntityController : MonoBehaviour
{
    public enum Types
    {
        Hero,
        Enemy
    }

    public AEntityContainer Container { get; private set; }
    public BattleCharacterModel ModelCharacter { get; private set; }
    public EntityCharacteristicsController CharacteristicsController { get; private set; }
    public EntityNetworkController NetworkController { get; private set; }
    public EntityDeathController DeathController { get; private set; }
    public EntityPassiveController PassiveController { get; private set; }
    public EntityKnockbackController KnockbackController { get; private set; }
    public EntityAbilityController AbilityController { get; private set; }
    public EntitySkillController SkillController { get; private set; }
    public EntityModelLoader ModelLoader { get; private set; }

    public ApiConstants.CardElements Element
    {
        get { return (ApiConstants.CardElements)ModelCharacter.element_id; }
    }

    public Types Type
    {
        // Any faction other than Heroes reads as Enemy.
        get { return Container.Faction == AEntityContainer.Factions.Heroes ? Types.Hero : Types.Enemy; }
    }

    public Transform LocalTransform
    {
        get { return transform; }
    }

    public void Initialize(AEntityContainer container, BattleCharacterModel model)
    {
        Container = container;
        ModelCharacter = model;
        CharacteristicsController = new EntityCharacteristicsController(this, model);
        NetworkController = new EntityNetworkController(this);
        DeathController = new EntityDeathController(this);
        PassiveController = new EntityPassiveController(this);
        KnockbackController = new EntityKnockbackController(this);
        AbilityController = new EntityAbilityController(this);
        SkillController = new EntitySkillController(this, model);
        ModelLoader = new EntityModelLoader();
    }

    /// <summary>
    /// Alive and in the world; an inactive partner is not valid unless ignoreInactive.
    /// </summary>
    public bool IsValid(bool ignoreInactive = false)
    {
        // Unity's overloaded != makes a destroyed object fail the first test, before gameObject or
        // DeathController is read.
        return this != null && (ignoreInactive || gameObject.activeInHierarchy) && !DeathController.IsDead;
    }

    public void WarpToPosition(Vector3 position, Vector3 forward)
    {
        transform.position = position;
    }

    private void Update()
    {
        // Nothing ticks while dead or outside battle, so effect and skill timers pause there.
        if (DeathController.IsDead || !SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            return;
        }
        // The same frame time goes to all three controllers, in this order.
        CharacteristicsController.Update(Time.deltaTime);
        PassiveController.Update(Time.deltaTime);
        SkillController.Update(Time.deltaTime);
    }
}
