/*
 * Request wrappers: deck/set sends the deck's own hashtable, deck/support sends only its deck_id,
 * each through DoAPI.
 */
using System.Collections;


public class MainUI_Deck_APIController : APIMonoBehaviour
{
	public UnityEngine.Coroutine DoSaveDeckAPI(Models.UserDeck userDeck)
	{
		Hashtable data = userDeck.GetHashtable();
		return DoAPI("deck/set", data, true);
	}

	public UnityEngine.Coroutine DoSetSupportDeckAPI(Models.UserDeck userDeck)
	{
		Hashtable data = new Hashtable();
		data.Add("deck_id", userDeck.deck_id);
		return DoAPI("deck/support", data, true);
	}

}
