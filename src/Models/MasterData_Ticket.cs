namespace Models
{
	public class MasterData_Ticket : WebModelBase
	{
		public int ticket_id { get; set; }

		public string name { get; set; }

		/// <summary>
		/// The lesson the ticket starts.
		/// </summary>
		public int lesson_id { get; set; }
	}
}
