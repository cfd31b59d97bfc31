/*
 * Shows one title choice, where id 0 stands for no title and displays a localized "none" text
 * instead of a title string.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIChangeUserTitleEntry : UIEntry<AchievementModel>
{
    [SerializeField] private Text achievement;

    public override void OnInitialize(AchievementModel model)
    {
        if (model.id == 0) achievement.text = Localization.Get("UserStatus_HeroName_None");
        else achievement.text = model.achievement;
    }

    public void SetCurrent(bool current)
    {

    }
}
