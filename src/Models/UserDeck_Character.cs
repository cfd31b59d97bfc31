using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// One character slot of a deck: a main card and its gadgets, by user card and gadget ids.
	/// </summary>
	public class UserDeck_Character : WebModelBase
	{
		public int user_card_id { get; set; }

		public List<int> gadget_id { get; set; }

		public UserDeck_Character()
		{
			gadget_id = new List<int>();
		}

		public UserCard MainCard
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCardForID(user_card_id); }
		}

		/// <summary>
		/// The gadgets by slot; a slot whose gadget is gone holds null.
		/// </summary>
		public List<UserGadget> Gadgets
		{
			get { return gadget_id.ConvertAll((int x) => MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserGadgetForID(x)); }
		}

		public void AddOrReplaceGadget(int slotIndex, int userGadgetID)
		{
			if (slotIndex < gadget_id.Count)
			{
				gadget_id[slotIndex] = userGadgetID;
			}
			else
			{
				gadget_id.Add(userGadgetID);
			}
		}

		public void RemoveGadget(int slotIndex)
		{
			if (slotIndex >= 0 && slotIndex < gadget_id.Count)
			{
				gadget_id.RemoveAt(slotIndex);
			}
		}
	}
}
