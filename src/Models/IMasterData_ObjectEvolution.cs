namespace Models
{
	/// <summary>
	/// A card or gadget evolution, as the evolution menu lists them.
	/// </summary>
	public interface IMasterData_ObjectEvolution
	{
	}
}
