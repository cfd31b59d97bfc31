using UnityEngine;

/// <summary>
/// The home screen's information icon: its badge shows while a cleared challenge's reward waits.
/// </summary>
public class MainUI_HomeInfomationIcon : MonoBehaviour
{
	public GameObject _badge;

	public void RefreshIcon()
	{
		_badge.SetActive(MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.cleared.Count > 0);
	}
}
