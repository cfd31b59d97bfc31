/*
 * Maps each cut-in kind to a controller assigned in the inspector and launches it on request. It
 * returns the controller's coroutine so callers can wait on it. Awake fills a lookup table keyed
 * by the enum's integer value, so it has to run before any PlayCutIn call. The skill and
 * skill-name cut-ins also have their own methods, which hand them the entity or skill before
 * playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleCutInManager : SimpleSingleton<BattleCutInManager>
{
	public enum BattleCutIns
	{
		None,
		Intro,
		Lose,
		Win,
		Boss,
		Victory,
		/// <summary>
		/// Explicit values group the kinds: camera effects start at 100, the screen effect is 200
		/// and skill cut-ins start at 300. The lookup table uses these integers as keys.
		/// </summary>
		CameraFX_Speedlines_00=100,
		CameraFX_Speedlines_01,
		CameraFX_Speedlines_02,
		FX_Smaash = 200,
		Skill = 300,
		SkillName = 301
	}
	
	public ACutInController IntroCutIn;
	public ACutInController WinCutIn;
	public ACutInController LoseCutIn;
	public ACutInController BossCutIn;
	public ACutInController VictoryCutIn;
	public ACutInController CameraFX_SpeedLines00;
	public ACutInController CameraFX_SpeedLines01;
	public ACutInController CameraFX_SpeedLines02;
	public ACutInController FX_Smaash;
	
	public CutInController_Skill CutIn_Skill;
	public CutInController_SkillName CutIn_SkillName;

    private Dictionary<int, ACutInController> CutInForTypes = new Dictionary<int, ACutInController>();

	protected override void Awake()
	{
		base.Awake();
	
		// Dictionary.Add throws on a repeated key, so each kind can be registered only once. An
		// unassigned inspector slot is still added as null, and PlayCutIn reports it.
		CutInForTypes.Add((int)BattleCutIns.Intro, IntroCutIn);
		CutInForTypes.Add((int)BattleCutIns.Win, WinCutIn);
		CutInForTypes.Add((int)BattleCutIns.Lose, LoseCutIn);
		CutInForTypes.Add((int)BattleCutIns.Boss, BossCutIn);
		CutInForTypes.Add((int)BattleCutIns.Victory, VictoryCutIn);
		CutInForTypes.Add((int)BattleCutIns.CameraFX_Speedlines_00, CameraFX_SpeedLines00);
		CutInForTypes.Add((int)BattleCutIns.CameraFX_Speedlines_01, CameraFX_SpeedLines01);
		CutInForTypes.Add((int)BattleCutIns.CameraFX_Speedlines_02, CameraFX_SpeedLines02);
		CutInForTypes.Add((int)BattleCutIns.FX_Smaash, FX_Smaash);
		
		CutInForTypes.Add((int)BattleCutIns.Skill, CutIn_Skill);
		CutInForTypes.Add((int)BattleCutIns.SkillName, CutIn_SkillName);
	}
	
	public Coroutine PlayCutIn(BattleCutIns cutInType){
        // Ignore no cut ins
        if (cutInType == BattleCutIns.None)
            return null;

        ACutInController cutIn = null;
		// PlayCutIn returns null when the kind is missing or unassigned and also when that
		// controller is already playing. A caller that yields on the result then continues at
		// once.
		if (CutInForTypes.TryGetValue ((int)cutInType, out cutIn) && cutIn != null) {
			return cutIn.LaunchAnimation();
		} else {
			Debug.LogError("No cut in for type "+cutInType);
        }
        return null;
	}
	
	/// <summary>
	/// Going through PlayCutIn with Skill would launch without new entity data and reuse the last
	/// textures; this method sets them first.
	/// </summary>
	public Coroutine PlaySkillCutIn(EntityController entity){
		return CutIn_Skill.LaunchAnimation(entity);
	}
	
	public Coroutine PlaySkillNameCutIn(SkillTimer skillTimer){
		return CutIn_SkillName.LaunchAnimation(skillTimer);
	}
}
