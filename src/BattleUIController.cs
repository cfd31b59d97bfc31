using UnityEngine;

/// <summary>
/// The battle's screen: the drop icons, the mission timer, and the input mode button.
/// </summary>
public class BattleUIController : SimpleSingleton<BattleUIController>
{
    public Transform Drop_CoinIconTransform;
    public Transform Drop_CommonIconTransform;
    public Transform Drop_RareIconTransform;
    public TimerUIController Timer;
    public CanvasGroup CanvasGroup;

    public void SetUIVisible(bool visible)
    {
        CanvasGroup.alpha = visible ? 1f : 0f;
    }

    public void OnTap_InputType()
    {
        BattleGameManager.GetInstance.SwitchToNextInputType();
    }
}
