/// <summary>
/// Verified when the player's hero has picked up the wanted count of objective items (by walking onto them).
/// </summary>
public class EndGameCondition_Item : AEndGameCondition
{
    private const float Radius = 1.5f;

    private readonly int count;
    private int collected;

    public EndGameCondition_Item(int count)
    {
        this.count = count;
    }

    public override bool IsVerified
    {
        get { return collected >= count; }
    }

    public override void Update()
    {
        var player = PlayerManager.GetInstance.MyPlayer;
        if (player == null || !player.IsValid())
        {
            return;
        }
        var position = player.Entity.LocalTransform.position;
        var item = BattleMapLoader.GetInstance.GetClosestObjectiveItem(position);
        if (item != null && (item.LocalTransform.position - position).magnitude <= Radius)
        {
            item.LocalTransform.gameObject.SetActive(false);
            collected++;
        }
    }
}
