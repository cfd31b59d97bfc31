namespace Models
{
	/// <summary>
	/// A campaign login bonus given at this login; id is the bonus id.
	/// </summary>
	public class UserEventBonusInfo : WebModelBase
	{
		public int id { get; set; }
	}
}
