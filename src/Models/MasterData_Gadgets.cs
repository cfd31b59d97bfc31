/*
 * Looks up one gadget row by gadget_id, returning null when none matches.
 */
namespace Models
{
	public class MasterData_Gadgets : MasterDataTable<MasterData_Gadget>
	{
		public MasterData_Gadget GetGadgetForGadgetId(int gadgetID)
		{
			return Find((MasterData_Gadget x) => x.gadget_id == gadgetID);
		}
	}
}
