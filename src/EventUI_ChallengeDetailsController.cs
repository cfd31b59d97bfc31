/*
 * Shows one challenge in a details menu. Show fills the entry and the description from the
 * challenge and then opens its own menu; OK closes whichever menu is current.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class EventUI_ChallengeDetailsController : MonoBehaviour
{
	[SerializeField]
	public UIMenu selfMenu;

	[SerializeField]
	public EventUIChallengeEntry ChallengeEntry;

	[SerializeField]
	public Text Description;

	private void Awake()
	{
		MonoSingleton<EventManager>.GetInstance.SetTextFont(base.gameObject);
	}

	public void Show(MasterData_Challenge challenge)
	{
		ChallengeEntry.Initialize(challenge);
		Description.text = challenge.description;
		MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(selfMenu);
	}

	public void OnTap_OK()
	{
		MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu();
	}
}
