namespace Scenes.BattleMain
{
    /// <summary>
    /// Loading of an entity's model; nothing is drawn, so it is loaded at once.
    /// </summary>
    public class EntityModelLoader
    {
        public bool IsLoaded { get { return true; } }
    }
}
