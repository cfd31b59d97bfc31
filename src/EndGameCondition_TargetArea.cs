/// <summary>
/// Verified when the player's hero stands in the map's safe area.
/// </summary>
public class EndGameCondition_TargetArea : AEndGameCondition
{
    private const float Radius = 2f;

    public override bool IsVerified
    {
        get
        {
            var player = PlayerManager.GetInstance.MyPlayer;
            if (player == null || !player.IsValid())
            {
                return false;
            }
            var position = player.Entity.LocalTransform.position;
            var area = BattleMapLoader.GetInstance.GetClosestSafeArea(position);
            return area != null && (area.LocalTransform.position - position).magnitude <= Radius;
        }
    }
}
