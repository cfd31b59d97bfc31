using UnityEngine;

// Singleton that is the source of all damage, full of the ugliest of maths.
public class DamageManager : SimpleSingleton<DamageManager>
{
    private const int MAX_CRIT_RATE = 1000; // Crit rate is given in thousands, to let a small range between what we may want as the final facile proportion

    // Follows a UIAttribut filter file : Fire = Nature, Nature = Magic, Magic = Psyche, Psyche = Tech, Tech = Fire
    private static readonly float[,] AttributMatrix =
    {
            {1.0f,    1.33f,      0.66f,      1f,         1f },
            {0.66f,   1.0f,       1.33f,      1f,         1f },
            {1.33f,   0.66f,      1.0f,       1f,         1f },
            {1.0f,    1f,         1f,         1f,         1.33f },
            {1.0f,    1f,         1f,         1.33f,      1f }
        };

    // true if the attack is critical, according to attacking EntityController's CRIT_RATE
    private bool isCritical(EntityController from)
    {
        return from != null 
            && from.CharacteristicsController != null 
            && Random.Range(0f, 1f) <= from.CharacteristicsController.CRIT_RATE / (float)MAX_CRIT_RATE;
    }

    // returns the attribut factor between characters, according to attribut matrix
    private float GetAttributFactor(EntityController from, EntityController target)
    {
        float attributFactor = 1.0f;
        if(from != null && target != null)
        {
            // element_id is 1-based; 0 or any id outside the 5x5 matrix falls back to a neutral
            // factor of 1.
            int fromID = from.ModelCharacter.element_id - 1;
            int targetID = target.ModelCharacter.element_id - 1;

            if (fromID >= 0 && fromID < AttributMatrix.GetLength(0) 
                && targetID >= 0 && targetID < AttributMatrix.GetLength(1)) {
                // Row is the attacker's element, column the defender's; 1.33 is an advantage, 0.66
                // a disadvantage.
                attributFactor = AttributMatrix[fromID, targetID];
            }
        }
        return attributFactor;
    }

    private float GenerateBasicDamage(EntityController from, EntityController target, float damageFactor, bool isCriticalHit)
    {
        if (from == null || from.CharacteristicsController == null)
        {
            // Flat fallback when the attacker has no characteristics, so environment or ownerless
            // hits still deal a minimum.
            return 1f;
        }

        // Target and its CharacteristicsController are dereferenced without a check, so callers
        // must pass a target that has one; a missing attacker gives a flat 1 instead.
        int defense = target.CharacteristicsController.DEF;

        // Normal situation
        defense = Mathf.Max(defense, 1);

        float attack = from.CharacteristicsController.ATK;
        attack *= damageFactor;
        if (isCriticalHit)
        {
            // Critical hits scale attack before defense is applied, so they also raise factor a
            // and b, not just the final number.
            attack *= 1.5f;
        }
        float damage = 0f;

        // Overall damage coefficient (can be adjusted for game balance/difficulty)
        float coeffDamage = 0.65f;

        // Damage multiplier (from RPG Maker)
        float multiDamage = 1.50f;

        // Calculate the final damage
        float b = (float)defense / (attack * 4);
        // Example: DEF 40 against an attack of 100 gives b = 1 - 40/400 = 0.9; the floor of 0.1
        // keeps very high defense from cancelling or inverting damage.
        b = 1 - b;
        b = Mathf.Max(b, 0.1f);



        // FACTEUR 2 Le temps d'un combo un perso doit pouvoir en tomber un
        // Avec coefDamage = 0.65 et DefMult = 1.50
        float a = (attack / (defense * 2));
        // Example: attack 100 against DEF 40 gives 100/80 = 1.25, capped to 1, so this factor only
        // reduces damage when attack is below twice the defense.
        a = Mathf.Min(a, 1);

        // FACTEUR 3 Le temps de 3 combo pour tomber un perso qui a 0 défense
        // Avec coefDamage = 0.65 et DefMult = 1.50
        float x = attack * coeffDamage * multiDamage / 10f;

        // Calcule du damage avec les facteurs
        damage = x * b * a;

        // Worked case: attack 100, DEF 40 gives x = 100 * 0.65 * 1.5 / 10 = 9.75, then 9.75 * 0.9
        // * 1 = 8.775 before the later filters.
        return damage;
    }

    private float GetKillerRatio(EntityController from, EntityController target)
    {
        float attackRatio = 1f;

        // Dereferences target.Element, so target must not be null here; DoDamage only calls it
        // after its own target check.
        if (from != null && from.CharacteristicsController != null)
        {
            // I know it can be done in 1 line but i wish to know, if i need, by which parameters the ratio is being filtered (kind of debug)
            float generalKillerRatio = from.CharacteristicsController.KillerRatio;
            float targetElementKillerRatio = from.CharacteristicsController.GetKillerRatioForElement(target.Element);
            float targetTypeKillerRatio = from.CharacteristicsController.GetKillerRatioForType(target.Type);
            attackRatio = generalKillerRatio * targetElementKillerRatio * targetTypeKillerRatio;
        }

        return attackRatio;
    }

    private float GetResistanceRatio(EntityController from, EntityController target)
    {
        float defenseRatio = 1f;

        if (from != null && target.CharacteristicsController != null)
        {
            // Same for readability purpose
            float generalResistanceRatio = target.CharacteristicsController.ResistanceRatio;
            float targetElementResistanceRatio = target.CharacteristicsController.GetResistanceRatioForElement(from.Element);
            float targetTypeResistanceRatio = target.CharacteristicsController.GetResistanceRatioForType(from.Type);

            return generalResistanceRatio * targetElementResistanceRatio * targetTypeResistanceRatio;
        }

        return defenseRatio;
    }

    // ----------- Authority Management

    /// End results should always be computed locally, because of randomizations, while the target get the control of its own hp/sp/stun. 
    /// The basic rule is : the actor computes the whole thing, including target's hp values eventually,
    /// and the target will take its own relative values on its own side.
    /// This method return true if we, as a player, are the actor, but not the target, for given from/to battling Entities. 
    private bool ShouldSendAsActor(EntityController from, EntityController target)
    {
        // The actor must be known to send as actor; null attackers are handled by
        // ShouldSendAsTarget.
        if (from == null)
            return false;

        if (from != null && target == null)
        {
            // conditions to sending as Actor only to the server
            // We do not consider net id 
            if (from.NetworkController.IsMine && from.NetworkController.IsSynced)
            {
                return true;
            }
        }

        if (from != null && target != null)
        {
            // A locally owned player-side attacker sends the whole result as soon as the target is
            // synced.
            if (from.NetworkController.IsMine && from.NetworkController.IsSynced
                && !from.NetworkController.IsSceneObject
                && target.NetworkController.IsSynced)
            {
                return true;
            }

            // Scene-object attackers only act as sender against other scene objects; against a
            // player target the target's owner sends instead.
            if (from.NetworkController.IsMine
                && from.NetworkController.IsSynced
                && from.NetworkController.IsSceneObject
                && target.NetworkController.IsSynced
                && target.NetworkController.IsSceneObject
            )
            {
                return true;
            }
        }

        return false;
    }

    /// Check the parameters of ShouldSendAsActor method for a mention
    private bool ShouldSendAsTarget(EntityController from, EntityController target)
    {
        if (target == null)
            return false;

        if (from == null && target != null)
        {
            if (target.NetworkController.IsMine
                && target.NetworkController.IsSynced)
            {
                return true;
            }
        }

        if (from != null && target != null)
        {
            // An unsynced attacker cannot send, so the locally owned target reports what it
            // received.
            if (!from.NetworkController.IsSynced
                && target.NetworkController.IsMine
                && target.NetworkController.IsSynced)
            {
                return true;
            }

            // Pairs with the scene-object rule in ShouldSendAsActor: a scene object hitting a
            // player is sent by the player's owner.
            if (from.NetworkController.IsSynced
                && from.NetworkController.IsSceneObject
                && target.NetworkController.IsMine
                && target.NetworkController.IsSynced
            )
            {
                return true;
            }
        }

        return false;
    }

    private bool HasAuthority(EntityController from, EntityController to)
    {
        // Offline every result is applied locally; online only the actor or target side per the
        // rules above applies it, so other machines must not double-apply.
        return !NetworkManager.IsConnected || ShouldSendAsActor(from, to) || ShouldSendAsTarget(from, to);
    }

    // ----------- Damage / Actions
    private void SendDamageOverNetwork(EntityController from, EntityController target, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
    {
        if (ShouldSendAsActor(from, target))
        {
            // Actor has priority: when both rules match, only the actor message is sent.
            from.NetworkController.SendAction_DoDamage(damage, isCriticalHit, isGuarded, isSmashAttack, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveDamage(from, damage, isCriticalHit, isGuarded, isSmashAttack);
        }
    }

    private void SendHealOverNetwork(EntityController from, EntityController target, int damage)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoHeal(damage, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveHeal(from, damage);
        }
    }

    // ----------- SP Damage / Heal
    private void SendSPDamageOverNetwork(EntityController from, EntityController target, int spDamage)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoSPDamage(spDamage, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveSPDamage(from, spDamage);
        }
    }

    private void SendSPHealOverNetwork(EntityController from, EntityController target, int spHeal)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoSPHeal(spHeal, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveSPHeal(from, spHeal);
        }
    }

    // ---------------- Stun
    private void SendPoiseDamageOverNetwork(EntityController from, EntityController target, int poiseDMG)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoPoiseDamage(poiseDMG, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceivePoiseDamage(from, poiseDMG);
        }
    }

    private void SendKnockbackOverNetwork(EntityController from, EntityController target, EntityKnockbackController.KnockbackTypes stunType, Vector3 toEnemy, float knockBackForce)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoStun(stunType, toEnemy, knockBackForce, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveStun(from, stunType, toEnemy, knockBackForce);
        }
    }

    private void SendStatusEffectOverNetwork(EntityController from, EntityController target, PassiveEffectData.PassiveEffects effect, float effectTime, float tickTime, float effectValue)
    {
        if (ShouldSendAsActor(from, target))
        {
            from.NetworkController.SendAction_DoStatusChange(effect, effectTime, tickTime, effectValue, target);
        }
        else if (ShouldSendAsTarget(from, target))
        {
            target.NetworkController.SendAction_ReceiveStatusChange(from, effect, effectTime, tickTime, effectValue);
        }
    }

    // Damage with already computed values.
    public void DoDamageAbsolute(EntityController from, EntityController target, int damage, bool isCriticalHit, bool isGuarded, bool isSmashAttack)
    {
        // Dead targets are skipped, so a hit on an already dead target sends nothing and never
        // calls OnDoDirectDamage.
        if (from != null && target != null && !target.DeathController.IsDead && HasAuthority(from, target))
        {
            if (isGuarded)
            {
                damage = 0;
            }

            // Sent before the local SubHP so the message carries the value before any death
            // handling triggered by it.
            SendDamageOverNetwork(from, target, damage, isCriticalHit, isGuarded, isSmashAttack);

            target.CharacteristicsController.SubHP(from, damage, isCriticalHit, isGuarded, isSmashAttack);
            if (from.CharacteristicsController != null)
            {
                from.CharacteristicsController.OnDoDirectDamage(damage);
            }
        }
    }

    /// <summary>
    ///  can be used directly, assuming all parameters is filled at null
    ///  and result tier below is enough.
    /// </summary>
    /// <param name="from"> EntityController who deal the damage </param>
    /// <param name="target">The entity that take the damage</param>
    /// <param name="damage">The damage to apply</param>
    public DamageResult DoDamageAbsolute(EntityController from, EntityController target, int damage)
    {
        var result = new DamageResult();

        bool isGuarded = false;

        if (target != null && target.CharacteristicsController != null)
        {
            // Guard state is read at call time so precomputed damage respects guard the same way
            // DoDamage does.
            isGuarded = target.CharacteristicsController.IsInGuard;
        }
        result.isGuarded = isGuarded;

        DoDamageAbsolute(from, target, damage, false, isGuarded, false);
        result.damageDone = isGuarded ? 0 : damage;
        result.isDead = target != null && target.DeathController.IsDead;

        return result;
    }

    /// <summary>
    ///  Can be used directly. 
    /// </summary>
    /// <param name="from"> EntityController who deal the damage </param>
    /// <param name="target">The entity that take the damage</param>
    /// <param name="damageFactor">A factor to scale the damage. Like a magnetude, but can also be set to "factor_Damage" for fun <br/>
    /// You may check "EntityCharacteristic" for more about "factor_damage" probably one of the most important
    /// </param>
    /// <param name="isSmashAttack">Only <see cref="DashAttackHitbox"/>can set this value at true. It's kind of a placeholder for Heavy Attack</param>
    public DamageResult DoDamage(EntityController from, EntityController target, float damageFactor, bool isSmashAttack)
    {
        var result = new DamageResult();

        if (target != null && !target.DeathController.IsDead)
        {
            bool isCriticalHit = isCritical(from);

            float damage = GenerateBasicDamage(from, target, damageFactor, isCriticalHit);


            // Attribut filter
            float attributFactor = GetAttributFactor(from, target);
            damage *= attributFactor;
            damage = Mathf.Max(damage, 0);

            // Random % of damage
            float random = Random.Range(0.95f, 1.05f);
            damage *= random;
            damage = Mathf.Max(damage, 0);

            //4 & 5 Killer/resistance ration filter (charac / element / type)
            float killerRatio = GetKillerRatio(from, target);
            damage *= killerRatio;
            // From here on the floor is 1 instead of 0, so any hit that reaches the killer filter
            // deals at least 1 before guard.
            damage = Mathf.Max(damage, 1);

            float resistanceRatio = GetResistanceRatio(from, target);



            // A resistance ratio of 1 leaves damage unchanged; 0.8 gives 1.2x and 1.2 gives 0.8x,
            // so the ratio is mirrored around 1 instead of used as a plain multiplier.
            damage *= (1 + (1 - resistanceRatio));
            damage = Mathf.Max(damage, 1);

            // Additional skill damage modifier (generic for all skill)
            if (from != null && from.CharacteristicsController != null && from.CharacteristicsController.IsInSkillExecution)
            {
                float skillDamageModifier = from.CharacteristicsController.factor_SkillDamage;
                damage *= skillDamageModifier;
                damage = Mathf.Max(damage, 1);
            }



            int damageInt = Mathf.FloorToInt(damage);
            // Guarantees a non-guarded hit never rounds down to 0.
            damageInt = Mathf.Max(damageInt, 1);



            bool isGuarded = target.CharacteristicsController.IsInGuard;
            if (isGuarded)
            {
                // Guard is applied here so the result reports 0; DoDamageAbsolute zeroes it again
                // for callers that pass precomputed values.
                damageInt = 0;
            }

            result.damageDone = damageInt;
            result.isCritical = isCriticalHit;
            result.isGuarded = isGuarded;
            DoDamageAbsolute(from, target, damageInt, isCriticalHit, isGuarded, isSmashAttack);

            // Read after applying, so it reflects this hit only where this machine had authority
            // to subtract HP.
            result.isDead = target.DeathController.IsDead;
        }

        return result;
    }

    public void DoHeal(EntityController from, EntityController target, int heal)
    {
        if (target != null && !target.DeathController.IsDead && HasAuthority(from, target))
        {

            // Force to use float
            float healF = (float) heal;

            // Ressitance factor
            float resistanceRatio = target.CharacteristicsController.factor_Heal;

            // factor_Heal is the target's own heal scaling; 0 blocks all healing.
            healF *= resistanceRatio;

            // Additional skill damage modifier (generic for all skill)
            if (from != null && from.CharacteristicsController != null && from.CharacteristicsController.IsInSkillExecution)
            {
                float skillDamageModifier = from.CharacteristicsController.factor_SkillHeal;
                healF *= skillDamageModifier;
            }

            int healInt = Mathf.FloorToInt(healF);

            SendHealOverNetwork(from, target, healInt);

            target.CharacteristicsController.AddHP(healInt);
        }
    }

    // sp damage / heal
    public void DoSPDamage(EntityController from, EntityController target, int spDamage)
    {
        if (target != null && !target.DeathController.IsDead && HasAuthority(from, target))
        {
            // An SP damage resist drops the effect entirely, including the network message.
            if (target.PassiveController != null && target.PassiveController.HasPassiveResist(PassiveEffectData.PassiveEffects.PassiveResist_SPDamage))
                return;
            SendSPDamageOverNetwork(from, target, spDamage);
            target.CharacteristicsController.SubSP(spDamage);
        }
    }

    public void DoSPHeal(EntityController from, EntityController target, int spHeal)
    {
        if (target != null && !target.DeathController.IsDead && HasAuthority(from, target))
        {
            SendSPHealOverNetwork(from, target, spHeal);
            target.CharacteristicsController.AddSP(spHeal);
        }
    }

    // stun
    public void DoKnockback(EntityController from, EntityController target, int subPoise, float knockBackForce)
    {
        if (from != null && target != null && HasAuthority(from, target))
        {
            // Guard blocks all poise loss and knockback, not just damage.
            if (target.CharacteristicsController.IsInGuard)
                return;

            target.CharacteristicsController.SubPOISE(subPoise);



            if (target.CharacteristicsController.CurrPOISE <= 0)
            {
                var toEnemy = target.LocalTransform.position - from.LocalTransform.position;

                // Weight impact
                float weight = target.CharacteristicsController.Weight;
                // Example: force 10 on weight 2 gives 5; the clamp keeps negative values from
                // pulling the target in. Weight must not be 0.
                knockBackForce = Mathf.Max(0, knockBackForce / weight);

                EntityKnockbackController.KnockbackTypes type = target.KnockbackController.DoKnockback(toEnemy, knockBackForce);

                // Only sends when the knockback controller actually applied a stun, so receivers
                // stay in sync with the local outcome.
                if (type != EntityKnockbackController.KnockbackTypes.NoKnockback)
                {
                    SendKnockbackOverNetwork(from, target, type, toEnemy, knockBackForce);
                }
            }
            else
            {
                // Poise damage is only sent when no stun happened; the stun message stands in for
                // it otherwise.
                SendPoiseDamageOverNetwork(from, target, subPoise);
            }
        }
    }

    public void DoStatusEffect(EntityController from, EntityController target, PassiveEffectData.PassiveEffects effect, float effectTime, float tickTime, float effectValue)
    {
        DoStatusEffect(from, target, effect, effectTime, tickTime, effectValue, false);
    }

    public void DoStatusEffect(EntityController from, EntityController target, PassiveEffectData.PassiveEffects effect, float effectTime,
        float tickTime, float effectValue, bool ignoreInvincibility)
    {
        if (target != null && target.IsValid(true) && target.PassiveController != null && HasAuthority(from, target))
        {
            // Additional skill effect time factor
            if (from != null && from.CharacteristicsController != null && from.CharacteristicsController.IsInSkillExecution)
            {
                float skillEffectTime = from.CharacteristicsController.factor_SkillEffectTime;
                // Skill time scaling is applied before the invincibility check so the sent and
                // local durations match.
                effectTime *= skillEffectTime;
            }

            bool isInvincible = false;
            if (!ignoreInvincibility && target.CharacteristicsController != null)
            {
                isInvincible = target.CharacteristicsController.IsInvincible;
            }

            // Effects in InvincibilityIgnoreEffects are blocked by invincibility; all others
            // always apply.
            if (!PassiveEffectData.InvincibilityIgnoreEffects.Contains(effect) || !isInvincible)
            {
                SendStatusEffectOverNetwork(from, target, effect, effectTime, tickTime, effectValue);
                target.PassiveController.LaunchPassiveEffect(effect, effectTime, tickTime, effectValue);
            }
        }
    }

    public PlayerDeck DoCharacterSwitch(EntityController from, EntityController target)
    {
        PlayerDeck playerDeck = null;
        // Only hero targets can be switched; target and its PassiveController must not be null
        // here.
        if (target.Container.Faction == AEntityContainer.Factions.Heroes && HasAuthority(from, target))
        {
            bool ignoreSwitch = target.PassiveController.HasPassiveResist(PassiveEffectData.PassiveEffects.ForcedSwitch);
            if (ignoreSwitch)
                return null;

            // Only the first local deck containing the target switches; null means no local deck
            // owns it or it resisted.
            for (int i = 0; i < SimpleSingleton<PlayerManager>.GetInstance.LocalDecks.Count; i++)
            {
                if (SimpleSingleton<PlayerManager>.GetInstance.LocalDecks[i].Players.Contains(target.Container))
                {
                    playerDeck = SimpleSingleton<PlayerManager>.GetInstance.LocalDecks[i];
                    SimpleSingleton<PlayerManager>.GetInstance.LocalDecks[i].SwitchToNextPlayer(true);
                    break;
                }
            }
        }
        return playerDeck;
    }

    public struct DamageResult
    {
        public int damageDone;
        public bool isCritical;
        public bool isGuarded;
        public bool isDead;
    }
}
