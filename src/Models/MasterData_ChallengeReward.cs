/*
 * One reward row of a challenge, implementing IRewardInfo; ObjectType casts the raw object_type
 * code to ApiConstants.ObjectTypes.
 */
namespace Models
{
	public class MasterData_ChallengeReward : WebModelBase, IRewardInfo
	{
		public int challenge_id { get; set; }

		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}
	}
}
