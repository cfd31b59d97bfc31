using Models;
using UnityEngine;

namespace Scenes.BattleMain
{
    /// <summary>
    /// An entity's figures: HP, SP, poise, attack and defence, and the factors the damage rules read.
    /// </summary>
    public class EntityCharacteristicsController
    {
        private const float SPPerSecond = 5f;
        private const int SPPerHit = 2;
        private const int MaxPOISE = 30;

        private readonly EntityController entity;
        private float spRegen;

        public event System.Action OnSPChanged;

        /// <summary>
        /// Poise starts at MaxPOISE (30) and the crit rate at 50. CurrSP is never set in the
        /// constructor, so it starts at 0.
        /// </summary>
        public int MaxHP, CurrHP, MaxSP, CurrSP, CurrPOISE = MaxPOISE, ATK, DEF, CRIT_RATE = 50;
        public float KillerRatio = 1f, ResistanceRatio = 1f, Weight = 1f;
        public float factor_SkillDamage = 1f, factor_Heal = 1f, factor_SkillHeal = 1f, factor_SkillEffectTime = 1f;
        public bool IsInGuard, IsInvincible, IsInSkillExecution;

        public EntityCharacteristicsController(EntityController entity, BattleCharacterModel model)
        {
            this.entity = entity;
            // An entity starts at full HP.
            MaxHP = CurrHP = model.hp;
            MaxSP = model.sp;
            ATK = model.atk;
            DEF = model.def;
        }

        public float GetKillerRatioForElement(ApiConstants.CardElements element) { return 1f; }
        public float GetKillerRatioForType(EntityController.Types type) { return 1f; }
        public float GetResistanceRatioForElement(ApiConstants.CardElements element) { return 1f; }
        public float GetResistanceRatioForType(EntityController.Types type) { return 1f; }

        public void SubHP(EntityController from, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
        {
            // HP never goes below 0, and any hit that leaves it at 0 calls Die.
            CurrHP = Mathf.Max(CurrHP - damage, 0);
            if (CurrHP == 0)
            {
                entity.DeathController.Die();
            }
        }

        public void AddHP(int heal)
        {
            // Healing is capped at MaxHP.
            CurrHP = Mathf.Min(CurrHP + heal, MaxHP);
        }

        public void OnDoDirectDamage(int damage)
        {
            // Each direct hit gives SPPerHit (2) SP, whatever the damage.
            AddSP(SPPerHit);
        }

        public void SubSP(int sp)
        {
            AddSP(-sp);
        }

        public void AddSP(int sp)
        {
            // SP stays within 0 to MaxSP. The event fires even when the value didn't change.
            CurrSP = Mathf.Clamp(CurrSP + sp, 0, MaxSP);
            if (OnSPChanged != null)
            {
                OnSPChanged();
            }
        }

        public void SubPOISE(int poise)
        {
            // Poise isn't floored and can go below 0 until ResetPOISE.
            CurrPOISE -= poise;
        }

        public void ResetPOISE()
        {
            CurrPOISE = MaxPOISE;
        }

        public void Update(float deltaTime)
        {
            // Example: at 5 SP per second and 60 frames, each frame adds about 0.083, so 1 SP is
            // added roughly every 12 frames and the fraction is kept. While SP is full the amount
            // keeps piling up, and when SP drops, its whole part is added at once, clamped to
            // MaxSP.
            spRegen += SPPerSecond * deltaTime;
            if (spRegen >= 1f && CurrSP < MaxSP)
            {
                AddSP((int)spRegen);
                spRegen -= (int)spRegen;
            }
        }
    }
}
