namespace Models
{
	/// <summary>
	/// A lesson the player started; it is done at finish_at (server time).
	/// </summary>
	public class UserLesson : WebModelBase
	{
		public int id { get; set; }

		public int lesson_id { get; set; }

		/// <summary>
		/// The character placed in the lesson.
		/// </summary>
		public int user_character_id { get; set; }

		public long finish_at { get; set; }

		public MasterData_Lesson MasterLesson
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Lessons.Find((MasterData_Lesson x) => x.lesson_id == lesson_id); }
		}

		public bool IsFinishLesson()
		{
			return finish_at <= ApiManager.GetCurrentServerTimeStamp();
		}
	}
}
