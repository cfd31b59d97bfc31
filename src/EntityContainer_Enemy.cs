/// <summary>
/// Container of an enemy: whether it counts for the victory.
/// </summary>
public class EntityContainer_Enemy : EntityContainer
{
    public bool IsEssential { get; private set; }

    public void SetEssential(bool isEssential)
    {
        IsEssential = isEssential;
    }
}
