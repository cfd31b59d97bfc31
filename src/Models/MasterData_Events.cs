/*
 * Holds the event rows and exposes the loaded list as Events.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Events : MasterDataTable<MasterData_Event>
	{
		public List<MasterData_Event> Events
		{
			get { return Rows; }
		}
	}
}
