/// <summary>
/// Root object of BaseScene, holding the managers every scene needs. It is kept across scene
/// loads, so BaseScene is added only once.
/// </summary>
public class BaseContainer : SimpleSingleton<BaseContainer>
{
    protected override void Awake()
    {
        base.Awake();
        if (IsMarkedForDestroy)
        {
            return;
        }

        DontDestroyOnLoad(gameObject);
    }
}
