/// <summary>
/// The container the entity prefabs hold.
/// </summary>
public class EntityContainer : AEntityContainer
{
}
