using System.Collections;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A deck of CharacterCount character slots; the first one leads.
	/// </summary>
	public class UserDeck : WebModelBase
	{
		public const int CharacterCount = 3;

		public int deck_id { get; set; }

		public List<UserDeck_Character> characters { get; set; }

		public UserDeck()
		{
			characters = new List<UserDeck_Character>();
			while (characters.Count < CharacterCount)
			{
				characters.Add(new UserDeck_Character());
			}
		}

		public List<UserDeck_Character> DeckCharacters
		{
			get { return characters; }
		}

		public bool ContainsUserCard(int userCardID)
		{
			return characters.Exists((UserDeck_Character x) => x.user_card_id == userCardID);
		}

		public bool ContainsGadget(int userGadgetID)
		{
			return characters.Exists((UserDeck_Character x) => x.gadget_id.Contains(userGadgetID));
		}

		/// <summary>
		/// A deck can be used once its leading slot has a card.
		/// </summary>
		public bool IsValid()
		{
			return characters.Count > 0 && characters[0].MainCard != null;
		}

		/// <summary>
		/// The deck as deck/set sends it, in the shape LoadData reads.
		/// </summary>
		public Hashtable GetHashtable()
		{
			ArrayList list = new ArrayList();
			foreach (UserDeck_Character character in characters)
			{
				Hashtable entry = new Hashtable();
				entry.Add("user_card_id", character.user_card_id);
				entry.Add("gadget_id", new ArrayList(character.gadget_id));
				list.Add(entry);
			}
			Hashtable data = new Hashtable();
			data.Add("deck_id", deck_id);
			data.Add("characters", list);
			return data;
		}
	}
}
