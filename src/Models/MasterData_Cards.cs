/*
 * Holds the card rows, exposing the loaded list and a lookup by card_id that returns null when
 * none matches.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Cards : MasterDataTable<MasterData_Card>
	{
		public List<MasterData_Card> Cards
		{
			get { return Rows; }
		}

		public MasterData_Card GetCardForCardId(int cardID)
		{
			return Find((MasterData_Card x) => x.card_id == cardID);
		}
	}
}
