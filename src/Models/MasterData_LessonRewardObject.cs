/*
 * One object given as a reward for the lesson with the matching lesson_id.
 */
namespace Models
{
	public class MasterData_LessonRewardObject : WebModelBase
	{
		public int lesson_id { get; set; }

		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }
	}
}
