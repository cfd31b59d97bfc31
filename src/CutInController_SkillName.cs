/*
 * Skill-name cut-in that writes the skill's name into its label before playing its tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutInController_SkillName : CutInController_Tween
{
	public Text SkillName;
	
	public Coroutine LaunchAnimation (SkillTimer skillTimer)
	{
		SkillName.text = skillTimer.SkillData.name;
		return LaunchAnimation ();
	}
}
