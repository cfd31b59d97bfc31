/*
 * Pools battle FX instances and hands them out by FX type or by prefab. On Awake a coroutine holds
 * the world manager's loading lock while three sets of prefabs are registered: those assigned to
 * serialized fields, those loaded asynchronously from the names in PathForFXType, and the untyped
 * FXPrefabs list. Typed prefabs go into PrefabForTypes, and every prefab gets its own PoolSystem
 * in PoolForFXPrefab, which GetFXForType and GetFXFromPrefab draw from. The lock is released only
 * when loadingCount, which tracks pending resource loads, drops back to zero. Drop FX are taken
 * from the pool and flown along FlyCurve to their UI icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manager that pools FX prefabs and hands out instances by type.
/// </summary>
public class BattleFXManager : SimpleSingleton<BattleFXManager>
{
    /// <summary>
    /// An instance comes back only for types registered in PrefabForTypes. None, a type whose
    /// serialized field is unset, or a type whose load failed all make GetFXForType return null.
    /// </summary>
    public enum CommonFXTypes
    {
        None = -1,
        DefaultHitNormal = 20,
        DefaultHitCritical = 21,

        GuardHit = 25,

        SkillLaunch = 30,
        PlayerSwitch = 35,

        FlyOutScreenSmoke = 40,
        FlyExplosion = 41,

        Charge_Lv1 = 50,
        Charge_Lv2 = 51,
        Charge_Lv3 = 52,

        Drop_Coin = 70,
        Drop_Common = 71,
        Drop_Rare = 72,

        ATK_UpLoop = 73,
        ATK_DownLoop = 74,
        DEF_UpLoop = 75,
        DEF_DownLoop = 76,
        PARAM_DownLoop = 77,
        SpeedUpLoop = 78,
        SpeedDownLoop = 79,
        VanishLoop = 80,
        BurnLoop = 81,      // Burn
        Poison_Loop = 82,    // Poison
        Acid_Loop = 83,     // Acid
        ConfusionLoop = 84,
        FreezeLoop = 85,
        ElectrifyLoop = 86,
        Stun_Loop = 87,
        SkillLockLoop = 88,
        AttackLockLoop = 89,
        DodgeLockLoop = 90,     // Evasion
        CharaSwitchLockLoop = 91,
        RegenHPLoop = 92,

        Stun_Loop_Mineta = 1000,
    }

    /// <summary>
    /// These prefab names are loaded from FX/_common/Prefabs/ at startup. The keys must stay
    /// distinct from the types registered from serialized fields, because InitializeFX uses
    /// Dictionary.Add and throws on a second registration. Stun_Loop has an empty name, so it is
    /// skipped and never gets a prefab.
    /// </summary>
    private static readonly Dictionary<CommonFXTypes, string> PathForFXType = new Dictionary<CommonFXTypes, string>()
    {
        { CommonFXTypes.ATK_UpLoop, "eff_com_stats_atk002" },
        { CommonFXTypes.ATK_DownLoop, "eff_com_stats_atkdwn002" },
        { CommonFXTypes.DEF_UpLoop, "eff_com_stats_df002" },
        { CommonFXTypes.DEF_DownLoop, "eff_com_stats_dfdwn002" },
        { CommonFXTypes.PARAM_DownLoop, "eff_com_stats_dwn002" },
        { CommonFXTypes.SpeedUpLoop, "eff_com_stats_spdup002" },
        { CommonFXTypes.SpeedDownLoop, "eff_com_stats_spddwn002" },
        { CommonFXTypes.VanishLoop, "eff_com_stats_vnsh002" },
        { CommonFXTypes.BurnLoop, "eff_com_stats_burn002" },
        { CommonFXTypes.Poison_Loop, "eff_com_stats_pisn002" },
        { CommonFXTypes.Acid_Loop, "eff_com_stats_acid002" },
        { CommonFXTypes.ConfusionLoop, "eff_com_stats_cnf002" },
        { CommonFXTypes.FreezeLoop, "eff_com_stats_frz002" },
        { CommonFXTypes.ElectrifyLoop, "eff_com_stats_elc002" },
        { CommonFXTypes.Stun_Loop, string.Empty },
        { CommonFXTypes.SkillLockLoop, "eff_com_stats_skllck002" },
        { CommonFXTypes.AttackLockLoop, "eff_com_stats_atklck002" },
        { CommonFXTypes.DodgeLockLoop, "eff_com_stats_evdlck002" },
        { CommonFXTypes.CharaSwitchLockLoop, "eff_com_stats_cclck002" },
        { CommonFXTypes.RegenHPLoop, "eff_com_heal_rgn001" },

        { CommonFXTypes.Stun_Loop_Mineta, "eff_com_stats_stun002" },
    };


    /// <summary>
    /// Parent transform passed to every pool when it creates instances.
    /// </summary>
    public Transform FXHolder;

    // Hit detection visualizer
    public GameObject Renderer_VisualCollider_Sphere;
    public GameObject Renderer_VisualCollider_Box;

    public AFXController FX_DefaultHitNormal;
    public AFXController FX_DefaultHitCritical;

    public AFXController FX_GuardHit;

    public AFXController FX_PlayerSwitch;
    public AFXController FX_SkillLaunch;

    public AFXController FX_FlyOutScreenSmoke;
    public AFXController FX_FlyExplosion;

    public AFXController FX_DropCoin;
    public AFXController FX_DropCommon;
    public AFXController FX_DropRare;

    public AFXController FX_ChargeAura_lv1;
    public AFXController FX_ChargeAura_lv2;
    public AFXController FX_ChargeAura_lv3;

    /// <summary>
    /// Sampled with normalized time from 0 to 1. Its value is the Lerp fraction from the drop
    /// position to the icon, and Vector3.Lerp clamps it to that range.
    /// </summary>
    public AnimationCurve FlyCurve = new AnimationCurve();
    public float FlySpeedFactor = 1.0f;
    public float FlyCurveTime = 0.3f;

    public Color GuardOutlineColor = Color.blue;

    /// <summary>
    /// Number of resource-load coroutines still running; Initialize_IE waits until it is zero.
    /// </summary>
    private int loadingCount = 0;

    /// <summary>
    /// Filled by InitializeFX. The prefab found here is then the key into PoolForFXPrefab.
    /// </summary>
    private Dictionary<CommonFXTypes, AFXController> PrefabForTypes = new Dictionary<CommonFXTypes, AFXController>();

    // UI Color
    public EntityColorController.ColorInfos ColorInfos_Damage = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_AttackPreparation = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Heal = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Poison = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Acid = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Freeze = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_Burn = new EntityColorController.ColorInfos();
    public EntityColorController.ColorInfos ColorInfos_AttackLock = new EntityColorController.ColorInfos();

    public PlayerUIController.ColorInfos UIColorInfos_Poison = new PlayerUIController.ColorInfos();
    public PlayerUIController.ColorInfos UIColorInfos_Acid = new PlayerUIController.ColorInfos();
    public PlayerUIController.ColorInfos UIColorInfos_Burn = new PlayerUIController.ColorInfos();

    /// <summary>
    /// Each is pooled with one instance at startup. They have no type, so callers reach them
    /// through GetFXFromPrefab.
    /// </summary>
    public List<AFXController> FXPrefabs = new List<AFXController>();

    /// <summary>
    /// Keyed by prefab reference, so two fields holding the same prefab share one pool.
    /// </summary>
    private Dictionary<AFXController, PoolSystem<AFXController>> PoolForFXPrefab = new Dictionary<AFXController, PoolSystem<AFXController>>();

    protected override void Awake()
    {
        base.Awake();
        StartCoroutine(Initialize_IE());
    }

    private IEnumerator Initialize_IE()
    {
        // Held across frames until every asynchronous load below has finished.
        MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

        InitializeFX(CommonFXTypes.DefaultHitNormal, FX_DefaultHitNormal);
        InitializeFX(CommonFXTypes.DefaultHitCritical, FX_DefaultHitCritical);
        InitializeFX(CommonFXTypes.GuardHit, FX_GuardHit);
        InitializeFX(CommonFXTypes.PlayerSwitch, FX_PlayerSwitch);
        InitializeFX(CommonFXTypes.SkillLaunch, FX_SkillLaunch);

        InitializeFX(CommonFXTypes.Charge_Lv1, FX_ChargeAura_lv1);
        InitializeFX(CommonFXTypes.Charge_Lv2, FX_ChargeAura_lv2);
        InitializeFX(CommonFXTypes.Charge_Lv3, FX_ChargeAura_lv3);

        InitializeFX(CommonFXTypes.FlyOutScreenSmoke, FX_FlyOutScreenSmoke);
        InitializeFX(CommonFXTypes.FlyExplosion, FX_FlyExplosion);

        InitializeFX(CommonFXTypes.Drop_Coin, FX_DropCoin);
        InitializeFX(CommonFXTypes.Drop_Common, FX_DropCommon);
        InitializeFX(CommonFXTypes.Drop_Rare, FX_DropRare);

        // StartCoroutine runs InitializeFXFromResources_IE up to its first yield immediately, so
        // loadingCount already counts each pending load before the wait loop. Entries with an
        // empty name increment and decrement without ever yielding.
        foreach (var pair in PathForFXType)
        {
            InitializeFXFromResources(pair.Key);
        }

        for (int i = 0; i < FXPrefabs.Count; ++i)
        {
            // Pools only grow. A prefab already pooled with 3 instances stays at 3, while a
            // resource prefab that finishes loading later grows this pool of 1 to 3.
            GeneratePoolFromPrefab(FXPrefabs[i], 1);
        }

        // Make sure thing only start once everything is loaded.
        while (loadingCount > 0)
        {
            yield return null;
        }

        MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
    }

    private void InitializeFX(CommonFXTypes fxType, AFXController prefab)
    {
        // A null prefab leaves the type unregistered and creates no pool.
        if (prefab != null)
        {
            PrefabForTypes.Add(fxType, prefab);
            GeneratePoolFromPrefab(prefab, 3);
        }
    }

    private Coroutine InitializeFXFromResources(CommonFXTypes fxType)
    {
        return StartCoroutine(InitializeFXFromResources_IE(fxType));
    }

    private IEnumerator InitializeFXFromResources_IE(CommonFXTypes fxType)
    {
        // Incremented before any yield so the caller sees the load as pending as soon as
        // StartCoroutine returns.
        loadingCount++;
        string name = string.Empty;

        if (PathForFXType.TryGetValue(fxType, out name) && !string.IsNullOrEmpty(name))
        {
            string path = "FX/_common/Prefabs/" + name;
            AssetBundleLoadAssetOperation<GameObject> operation = AssetLoader.LoadAssetAsync<GameObject>(path);
            yield return operation;

            // A failed load gives null, and a prefab without AFXController gives a null component
            // that InitializeFX ignores.
            var fxPrefabObj = operation.GetAsset<GameObject>();
            if (fxPrefabObj != null)
            {
                var fxPrefab = fxPrefabObj.GetComponent<AFXController>();
                InitializeFX(fxType, fxPrefab);
            }
        }

        // Decremented on both the loaded path and the skipped path, keeping the count balanced.
        loadingCount--;
    }

    private PoolSystem<AFXController> GetPoolFromPrefab(AFXController fxPrefab)
    {
        PoolSystem<AFXController> ret = null;
        PoolForFXPrefab.TryGetValue(fxPrefab, out ret);
        return ret;
    }

    /// <summary>
    /// The first call for a prefab creates its pool; later calls can only enlarge it. For example,
    /// a pool of 1 called with 3 becomes 3, and a pool of 3 called with 1 is left unchanged.
    /// </summary>
    public void GeneratePoolFromPrefab(AFXController fxPrefab, int count)
    {
        if (fxPrefab != null)
        {
            var pool = GetPoolFromPrefab(fxPrefab);
            if (pool == null)
            {
                pool = new PoolSystem<AFXController>();
                pool.GeneratePoolFromPrefab(fxPrefab, count, FXHolder);
                PoolForFXPrefab.Add(fxPrefab, pool);
            }
            else if (pool.GetCount() < count)
            {
                pool.SetPoolCount(count);
            }
        }
    }

    private AFXController GetPrefabForType(CommonFXTypes fxType)
    {
        AFXController ret = null;
        if (PrefabForTypes.TryGetValue(fxType, out ret))
        {
            return ret;
        }
        else
        {
            return null;
        }
    }

    public AFXController GetFXForType(CommonFXTypes fxType)
    {
        AFXController fxPrefab = GetPrefabForType(fxType);
        return GetFXFromPrefab(fxPrefab);
    }

    /// <summary>
    /// Returns null when the prefab is null or has no pool. A prefab passed in here must have gone
    /// through GeneratePoolFromPrefab first.
    /// </summary>
    public AFXController GetFXFromPrefab(AFXController fxPrefab)
    {
        if (fxPrefab == null)
        {
            return null;
        }

        var pool = GetPoolFromPrefab(fxPrefab);
        if (pool == null)
        {
            return null;
        }

        return pool.Get();
    }

    private void launchDropFX(AFXController dropFX, Vector3 from, Transform target)
    {
        // An unregistered or unpooled drop type, or an absent UI icon, makes the launch a no-op.
        if (dropFX != null && target != null)
        {
            StartCoroutine(launchDropFX_IE(dropFX, from, target));
        }
    }

    /// <summary>
    /// The drop flies along FlyCurve from where the enemy fell to the UI icon, then goes back to its pool.
    /// </summary>
    private IEnumerator launchDropFX_IE(AFXController dropFX, Vector3 from, Transform target)
    {
        dropFX.transform.position = from;
        dropFX.gameObject.SetActive(true);
        // Time advances by deltaTime times FlySpeedFactor. With FlyCurveTime 0.3 and a factor of
        // 1, the frame at time 0.15 samples the curve at 0.5; a factor of 2 halves the flight to
        // about 0.15 s. A factor of zero or less keeps time from advancing.
        for (float time = 0f; time < FlyCurveTime; time += Time.deltaTime * FlySpeedFactor)
        {
            // The target position is read every frame, so the drop follows an icon that moves.
            dropFX.transform.position = Vector3.Lerp(from, target.position, FlyCurve.Evaluate(time / FlyCurveTime));
            yield return null;
        }
        // The loop exits before time reaches FlyCurveTime, so the last position set comes from the
        // final frame's sample.
        dropFX.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each Launch method pairs a drop type with its matching icon transform on BattleUIController.
    /// </summary>
    public void LaunchCoinDropFX(Vector3 from)
    {
        var fx = GetFXForType(CommonFXTypes.Drop_Coin);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_CoinIconTransform;
        launchDropFX(fx, from, target);
    }

    public void LaunchCommonDropFX(Vector3 from)
    {
        var fx = GetFXForType(CommonFXTypes.Drop_Common);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_CommonIconTransform;
        launchDropFX(fx, from, target);
    }

    public void LaunchRareDropFX(Vector3 from)
    {
        var fx = GetFXForType(CommonFXTypes.Drop_Rare);
        var target = SimpleSingleton<BattleUIController>.GetInstance.Drop_RareIconTransform;
        launchDropFX(fx, from, target);
    }
}
