namespace Models
{
	/// <summary>
	/// A lesson ticket the player holds; used is set once it started a lesson.
	/// </summary>
	public class UserTicket : WebModelBase
	{
		public int id { get; set; }

		public int ticket_id { get; set; }

		public bool used { get; set; }

		public bool AbleToUseTicket()
		{
			return !used;
		}
	}
}
