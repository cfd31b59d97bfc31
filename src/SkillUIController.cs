/*
 * Drives one skill button in the battle HUD for a given entity and skill slot. Initialize
 * subscribes to the entity's skill-lock and SP events. A coroutine then looks up the SkillTimer,
 * sets the icon and subscribes to the timer's state events. Those handlers toggle the SP-shortage
 * overlay, the charge cover image and a blink tween, while Update keeps the cover's fill in step
 * with the charge ratio. A tap sends a skill command to the local player's input only when every
 * ownership and readiness check passes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SkillUIController : MonoBehaviour
{
    public Image SkillIcon;
    public Text SPCost;
    public Image TimerCache;

    public GameObject SPNotEnoughContainer;
    public GameObject SkillLockContainer;

    public UITweener BlinkTweener;

    private EntityController entityController;
    private SkillTimer skillTimer;

    public int SkillIndex { get; private set; }

    public void Initialize(EntityController entity, int skillIndex)
    {
        entityController = entity;
        SkillIndex = skillIndex;
        entity.AbilityController.OnUpdateSkillLock += OnUpdateSkillLockAbility;
        entityController.CharacteristicsController.OnSPChanged += OnSPChanged;

        // Resetting first makes the blink start from its initial pose. The lock overlay is then
        // set once directly, so it is correct before any lock event arrives.
        BlinkTweener.ResetToBeginning();

        OnUpdateSkillLockAbility();
        StartCoroutine(Initialize_IE(entity, skillIndex));
    }

    IEnumerator Initialize_IE(EntityController entity, int skillIndex)
    {
        // The lock is taken and released within the same frame, before the first yield, so it only
        // brackets the setup steps.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

        skillTimer = entity.SkillController.GetSkillForIndex(skillIndex);
		if (skillTimer != null) {
			SkillIcon.sprite = SimpleSingleton<BattleRessourceHolder>.GetInstance.GetSkillIconForIconID (skillTimer.SkillData.icon_id);

			skillTimer.OnStartWaitForSP += Timer_OnStartWaitForSP;
			skillTimer.OnStartCharge += Timer_OnStartCharge;
			skillTimer.OnDecreaseChargeTimer += Timer_OnDecreaseChargeTimer;
			skillTimer.OnBecameUsable += Timer_OnBecameUsable;
			skillTimer.OnBecameUnusable += Timer_OnBecameUnusable;
			skillTimer.OnSPCostChanged += RefreshSPCostDisplay;

			RefreshSPCostDisplay (skillTimer);
			SPNotEnoughContainer.SetActiveSafe (!skillTimer.HasEnoughSP);
		}

        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
        yield return null;
    }

    private void OnEnable()
    {
        RefreshDisplay();
    }

    private void OnUpdateSkillLockAbility()
    {
        if(entityController != null && entityController.AbilityController != null)
        {
            SkillLockContainer.SetActiveSafe(!entityController.AbilityController.CanUseSkill);
        }
        else
        {
            SkillLockContainer.SetActiveSafe(false);
        }
    }

    private void RefreshSPCostDisplay(SkillTimer skillTimer)
    {
        SPCost.text = skillTimer.SP.ToString();
    }

    private void RefreshDisplay()
    {
        if (skillTimer != null)
        {
            // Reuses the timer handlers, so re-enabling the button or an SP change redraws the
            // same state those events would.
            if(skillTimer.CanBeUsed)
            {
                Timer_OnBecameUsable(skillTimer);
            }
            else
            {
                Timer_OnBecameUnusable(skillTimer);
            }
        }
    }

    private void Timer_OnBecameUnusable(SkillTimer timer)
    {
        // Rewinding to zero before resetting leaves the blink at its start pose instead of
        // mid-flash; disabling it stops the blink there.
        BlinkTweener.tweenFactor = 0f;
        BlinkTweener.PlayForward();
        BlinkTweener.ResetToBeginning();
        BlinkTweener.enabled = false;
    }

    private void Timer_OnBecameUsable(SkillTimer timer)
    {
        TimerCache.enabled = false;
        SPNotEnoughContainer.SetActiveSafe(false);

        if (skillTimer.CanBeUsed)
        {
            BlinkTweener.PlayForward();
        }
    }

    private void Timer_OnDecreaseChargeTimer(SkillTimer timer)
    {
        // The fill is the uncharged fraction: a ChargeTimeRatio of 0 gives a full cover and 1
        // gives none.
        TimerCache.fillAmount = 1f - timer.ChargeTimeRatio;
    }

    private void Timer_OnStartWaitForSP(SkillTimer timer)
    {
        TimerCache.enabled = false;
        if (!skillTimer.HasEnoughSP)
        {
            SPNotEnoughContainer.SetActiveSafe(true);
        }
    }

    private void Timer_OnStartCharge(SkillTimer timer)
    {
        SPNotEnoughContainer.SetActiveSafe(false);
        TimerCache.enabled = true;
    }

    private void OnSPChanged()
    {
        RefreshDisplay();
    }

    public void OnRelease_Skill()
    {

    }
    public void OnTap_Skill()
    {
        // The tap is ignored while the action panel is pressed. It is also ignored when this
        // button's entity is not the local player's current entity, when input is missing, or when
        // the skill cannot be used.
        if(!SimpleSingleton<InputManager>.GetInstance.ActionPanel.IsPressed 
        && entityController.IsValid()
        && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer != null
        && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Entity == entityController
        && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input != null
        && SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input != null
        && skillTimer != null
        && skillTimer.CanBeUsed)
        {
            SimpleSingleton<PlayerManager>.GetInstance.MyPlayer.Input.Input.DoSkill(SkillIndex, skillTimer.SkillData.AnimationID, false);
        }
    }

    private void Update()
    {
        if (skillTimer != null)
        {
            float diff = 1f - skillTimer.ChargeTimeRatio;

            // Writes only when the change is at least 0.01. For example, a ratio of 0.30 gives a
            // fill of 0.70, and a later ratio of 0.305 leaves the fill untouched.
            if (Mathf.Abs(TimerCache.fillAmount - diff) >= 0.01f)
            {
                TimerCache.fillAmount = diff;
            }
        }
    }
}
