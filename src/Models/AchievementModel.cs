/*
 * A web model pairing an id with an achievement string.
 */
namespace Models
{
	public class AchievementModel : WebModelBase
	{
		public int id { get; set; }

		public string achievement { get; set; }
	}
}
