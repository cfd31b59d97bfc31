namespace Models
{
	/// <summary>
	/// An extra given with a draw; the rows of one bonus_id are given together.
	/// </summary>
	public class MasterData_GachaBonus : WebModelBase
	{
		public int bonus_id { get; set; }

		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }
	}
}
