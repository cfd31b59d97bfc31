using UnityEngine.UI;

/// <summary>
/// The room code menu: joins the room whose code the player typed.
/// </summary>
public class MainUI_Multi_RoomCodeInputController : AUIMenuEventListener
{
	public Text RoomCodeText;

	public void OnTap_JoinRoom()
	{
		MainUI_MatchmakingController.ReplaceMenu(this.RoomCodeText.text);
	}
}
