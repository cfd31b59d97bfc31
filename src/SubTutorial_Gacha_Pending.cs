// Temporary: stands in for SubTutorial_Gacha.cs (the gacha step's SubTutorial_SetClear, as written there) while that file
// cannot compile (it needs ATutorialController and SubTutorial_Quest); delete this file when SubTutorial_Gacha.cs joins.
public class SubTutorial_Gacha
{
    public static void SubTutorial_SetClear()
    {
        if (SimpleSingleton<TutorialManager>.GetInstance.CurrentStep == TutorialManager.TutorialSteps.GACHA)
        {
            PlayerPrefsHelper.SetTutorialStep(5);
            MonoSingleton<WebModelData>.GetInstance.UserInfos.tutorial = 5;
        }
    }
}
