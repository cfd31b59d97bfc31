/// <summary>
/// The server environment this build was made for.
/// </summary>
public static class VersionHolder
{
	public static readonly GameConfig.EnvTypes EnvType = GameConfig.EnvTypes.Development;
}
