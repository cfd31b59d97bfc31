namespace Models
{
	/// <summary>
	/// Something given to the player: object_type says which table object_id points into.
	/// </summary>
	public interface IRewardInfo
	{
		int object_id { get; }

		int num { get; }

		ApiConstants.ObjectTypes ObjectType { get; }
	}
}
