/// <summary>
/// Codes and kinds shared by the server API and the models.
/// </summary>
public static class ApiConstants
{
	/// <summary>
	/// The "error" code of an API answer. 0 is success.
	/// </summary>
	public enum RequestErrors
	{
		NO_ERROR = 0,
		ERROR_OVER_MAX_LIMIT = 10
	}

	/// <summary>
	/// The object_type of rewards, drops, shop objects and presents.
	/// </summary>
	public enum ObjectTypes
	{
		Card = 1,
		Gadget = 2,
		Item = 3,
		Stone = 4,
		Ticket = 5
	}

	/// <summary>
	/// A card's element_id; elements are 1-based, 0 is none.
	/// </summary>
	public enum CardElements
	{
		None = 0
	}

	public enum VoiceType
	{
		BATTLE_READY = 1
	}
}
