/*
 * Master table of lesson tickets; finds one by ticket_id.
 */
namespace Models
{
	public class MasterData_Tickets : MasterDataTable<MasterData_Ticket>
	{
		public MasterData_Ticket GetMasterData_Ticket(int ticketID)
		{
			return Find((MasterData_Ticket x) => x.ticket_id == ticketID);
		}
	}
}
