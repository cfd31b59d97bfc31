using System.Collections;
using UnityEngine;

/// <summary>
/// Between a quest and MainScene: logs in again so the player's data is the server's, then loads MainScene
/// (which reopens the event top while an event's quest is kept selected).
/// </summary>
public class RefreshAPISceneController : ASceneController
{
	IEnumerator Start()
	{
		yield return gameObject.AddComponent<LoginController>().DoLogin();
		WorldManager.LoadLevel("MainScene");
	}
}
