/*
 * Holds the challenge rows. It looks one up by challenge_id and lists an event's challenges by
 * event_id, giving null or an empty list when nothing matches.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Challenges : MasterDataTable<MasterData_Challenge>
	{
		public List<MasterData_Challenge> Challenges
		{
			get { return Rows; }
		}

		public MasterData_Challenge GetChallengeForID(int challengeID)
		{
			return Find((MasterData_Challenge x) => x.challenge_id == challengeID);
		}

		public List<MasterData_Challenge> GetEventChallengeList(int eventID)
		{
			return FindAll((MasterData_Challenge x) => x.event_id == eventID);
		}
	}
}
