/// <summary>
/// A condition that wins or loses the battle once verified; updated each battle frame.
/// </summary>
public abstract class AEndGameCondition
{
    public abstract bool IsVerified { get; }

    public virtual void OnLevelLoaded()
    {
    }

    public virtual void Update()
    {
    }
}
