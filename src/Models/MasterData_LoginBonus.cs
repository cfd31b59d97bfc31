namespace Models
{
	/// <summary>
	/// A campaign login bonus and the event it belongs to.
	/// </summary>
	public class MasterData_LoginBonus : WebModelBase
	{
		public int bonus_id { get; set; }

		public int event_id { get; set; }
	}
}
