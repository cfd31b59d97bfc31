using UnityEngine;

/// <summary>
/// Verified when the time (seconds) has run out; the battle UI shows the time left.
/// </summary>
public class EndGameCondition_Timer : AEndGameCondition
{
    public enum TimerDesign
    {
        Survive
    }

    private readonly float time;
    private float elapsed;

    public EndGameCondition_Timer(float time, TimerDesign design)
    {
        this.time = time;
    }

    public override bool IsVerified
    {
        get { return elapsed >= time; }
    }

    public override void OnLevelLoaded()
    {
        elapsed = 0f;
    }

    public override void Update()
    {
        elapsed += Time.deltaTime;
        BattleUIController.GetInstance.Timer.SetValue(elapsed, time);
    }
}
