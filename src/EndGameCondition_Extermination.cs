/// <summary>
/// Verified when no essential enemy is left, spawned or waiting to spawn.
/// </summary>
public class EndGameCondition_Extermination : AEndGameCondition
{
    public override bool IsVerified
    {
        get { return !EnemyManager.GetInstance.IsEssentialEnemyRemaining(); }
    }
}
