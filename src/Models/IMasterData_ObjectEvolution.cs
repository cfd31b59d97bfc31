using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A card or gadget evolution, as the evolution menu lists them.
	/// </summary>
	public interface IMasterData_ObjectEvolution
	{
		/// <summary>What the evolution takes: cards or gadgets of a master id, and stones.</summary>
		List<RewardInfo> materials { get; }
	}
}
