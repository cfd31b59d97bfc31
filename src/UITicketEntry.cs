using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lesson ticket icon: the ticket's name and a count.
/// </summary>
public class UITicketEntry : MonoBehaviour
{
	public Text NameText;

	public Text CountText;

	public void Initialize(MasterData_Ticket ticket, int count)
	{
		NameText.text = ticket.name;
		CountText.text = $"x{count.ToString()}";
	}
}
