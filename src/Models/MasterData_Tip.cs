/*
 * One tip row: its tip_id and the text shown.
 */
namespace Models
{
	public class MasterData_Tip : WebModelBase
	{
		public int tip_id { get; set; }

		public string text { get; set; }
	}
}
