namespace Models
{
	/// <summary>
	/// A card or gadget the player owns, as the combine and evolution menus handle them.
	/// </summary>
	public interface IUserObject
	{
		int id { get; }

		ApiConstants.ObjectTypes ObjectType { get; }

		bool IsMaxLevel { get; }

		int MaxLevel { get; }

		int Natural_HP { get; }

		int Natural_SP { get; }

		int Natural_ATK { get; }

		int Natural_DEF { get; }
	}
}
