using UnityEngine;

/// <summary>
/// Shared battle art: the skill icons.
/// </summary>
public class BattleRessourceHolder : SimpleSingleton<BattleRessourceHolder>
{
    public Sprite GetSkillIconForIconID(int iconID)
    {
        return Resources.Load<Sprite>("SkillIcons/skill_icon_" + iconID);
    }
}
