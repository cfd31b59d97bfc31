/*
 * A reward of type, id and count, plus GetRewardName, which resolves the name of any IRewardInfo
 * through the master table its ObjectType selects.
 */
namespace Models
{
	public class RewardInfo : WebModelBase, IRewardInfo
	{
		public int object_type { get; set; }

		public int object_id { get; set; }

		public int num { get; set; }

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return (ApiConstants.ObjectTypes)object_type; }
		}

		/// <summary>
		/// The name of what a reward gives, from the master table of its type; empty when unknown.
		/// </summary>
		public static string GetRewardName(IRewardInfo info)
		{
			MasterData data = MonoSingleton<WebModelData>.GetInstance.MasterData;
			string name = null;
			// Only Card, Gadget, Item, Stone and Ticket are looked up; any other type leaves name
			// null.
			switch (info.ObjectType)
			{
			case ApiConstants.ObjectTypes.Card:
				MasterData_Card card = data.Cards.GetCardForCardId(info.object_id);
				// Each table keeps its name in a differently named field, so each case reads its
				// own.
				name = card != null ? card.card_name : null;
				break;
			case ApiConstants.ObjectTypes.Gadget:
				MasterData_Gadget gadget = data.Gadgets.GetGadgetForGadgetId(info.object_id);
				name = gadget != null ? gadget.gadget_name : null;
				break;
			case ApiConstants.ObjectTypes.Item:
				MasterData_Item item = data.Items.GetItemForItemID(info.object_id);
				name = item != null ? item.name : null;
				break;
			case ApiConstants.ObjectTypes.Stone:
				MasterData_Stone stone = data.Stones.GetStoneForStoneID(info.object_id);
				name = stone != null ? stone.name : null;
				break;
			case ApiConstants.ObjectTypes.Ticket:
				MasterData_Ticket ticket = data.Tickets.GetMasterData_Ticket(info.object_id);
				name = ticket != null ? ticket.name : null;
				break;
			}
			// A missing row and an unhandled type both arrive here as null, so the result is never
			// null.
			return name ?? string.Empty;
		}
	}
}
