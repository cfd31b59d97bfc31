/*
 * Tracks one skill's charge countdown and usability for an entity. The owner calls StartCharge
 * after a use and Update each frame. Update counts the charge down and raises change events, so
 * listeners can follow without polling. Usability also depends on the entity's current SP and on
 * its ability and characteristics controllers.
 */
using System;

/// <summary>
/// One skill of an entity: its SP cost and the charge it waits for between uses.
/// </summary>
public class SkillTimer
{
    public class Data
    {
        public int skill_id, icon_id, sp, AnimationID;
        public string name;
        public float charge_time, damage_factor, range;
    }

    private readonly EntityController entity;
    private float chargeLeft;
    private bool wasUsable;

    public event Action<SkillTimer> OnStartWaitForSP, OnStartCharge, OnDecreaseChargeTimer, OnBecameUsable, OnBecameUnusable, OnSPCostChanged;

    public Data SkillData { get; private set; }

    /// <summary>
    /// For example, skill id 2 costs 40 SP, charges for 4 s and has a damage factor of 4. Range is
    /// 6 for every id.
    /// </summary>
    public SkillTimer(EntityController entity, int skillID)
    {
        this.entity = entity;
        // Skills have no master table: the id sets the cost, charge and strength.
        SkillData = new Data { skill_id = skillID, icon_id = skillID, AnimationID = skillID, name = "Skill " + skillID, sp = 20 * skillID, charge_time = 2f + skillID, damage_factor = 2f + skillID, range = 6f };
    }

    public int SP { get { return SkillData.sp; } }

    public bool HasEnoughSP { get { return entity.CharacteristicsController.CurrSP >= SP; } }

    /// <summary>
    /// With 1 s left of a 4 s charge, the ratio is 0.75. Before any charge it is 1.
    /// </summary>
    public float ChargeTimeRatio { get { return 1f - chargeLeft / SkillData.charge_time; } }

    public bool CanBeUsed
    {
        get { return chargeLeft <= 0f && HasEnoughSP && entity.AbilityController.CanUseSkill && !entity.CharacteristicsController.IsInSkillExecution; }
    }

    public void StartCharge()
    {
        chargeLeft = SkillData.charge_time;
        Raise(OnStartCharge);
    }

    public void Update(float deltaTime)
    {
        if (chargeLeft > 0f)
        {
            chargeLeft = Math.Max(chargeLeft - deltaTime, 0f);
            Raise(OnDecreaseChargeTimer);
            // This fires only on the frame the charge reaches zero, and only if SP is short at
            // that moment.
            if (chargeLeft <= 0f && !HasEnoughSP)
            {
                Raise(OnStartWaitForSP);
            }
        }
        bool usable = CanBeUsed;
        // wasUsable starts false, so the first Update that finds the skill usable raises
        // OnBecameUsable. After that, only changes raise events.
        if (usable != wasUsable)
        {
            wasUsable = usable;
            Raise(usable ? OnBecameUsable : OnBecameUnusable);
        }
    }

    private void Raise(Action<SkillTimer> action)
    {
        if (action != null)
        {
            action(this);
        }
    }
}
