namespace Models
{
	/// <summary>
	/// A lesson given by a teacher character; lesson_type 0 is free, others need a ticket.
	/// </summary>
	public class MasterData_Lesson : WebModelBase
	{
		public int lesson_id { get; set; }

		public int teacher_id { get; set; }

		public int lesson_type { get; set; }

		public string name { get; set; }

		/// <summary>
		/// Seconds from start to finish.
		/// </summary>
		public long time { get; set; }
	}
}
