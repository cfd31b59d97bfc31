using UnityEngine;
using UnityEngine.UI;
using Models;

/// <summary>
/// One player slot of the matchmaking menu: the player's name and ready mark, an empty slot, or a locked one.
/// </summary>
public class MatchmakingEntryController : MonoBehaviour
{
	public Text NameText;
	public GameObject ReadyContainer;
	public GameObject WaitingContainer;
	public GameObject LockedContainer;

	public PhotonPlayer Player { get; private set; }

	public void Initialize(PhotonPlayer player, PlayerInfoModel playerInfo)
	{
		this.Player = player;
		this.NameText.text = playerInfo.nickname;
		this.ReadyContainer.SetActive(player.isMasterClient || player.IsMatchmakingReady());
		this.WaitingContainer.SetActive(false);
		this.LockedContainer.SetActive(false);
	}

	// An empty slot; it shows the waiting mark while the room is open to matchmaking.
	public void Clear(bool isInMatchmaking)
	{
		this.Player = null;
		this.NameText.text = string.Empty;
		this.ReadyContainer.SetActive(false);
		this.WaitingContainer.SetActive(isInMatchmaking);
		this.LockedContainer.SetActive(false);
	}

	public void SetLocked()
	{
		this.Clear(false);
		this.LockedContainer.SetActive(true);
	}

	public void OnLoseFocus()
	{
	}

	public void OnGainFocus()
	{
	}
}
