/*
 * Loads or downloads master data for the version in CurrentVersionInfo and exposes its progress
 * for a gauge. IsMasterLoaded turns true when that load coroutine ends, and callers poll it.
 */
using System.Collections;
using UnityEngine;

public class MasterDataController : UnityEngine.MonoBehaviour
{
	public bool IsMasterLoaded
	{
		get;
		private set;
	}

	public float Progress
	{
		get
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.Progress;
		}
	}

	public Coroutine DoMasterDataLoad()
	{
		IsMasterLoaded = false;
		return StartCoroutine(LoadMasterData_IE());
	}

	private IEnumerator LoadMasterData_IE()
	{
		yield return MonoSingleton<WebModelData>.GetInstance.MasterData.LoadOrDownloadMaster(MonoSingleton<WebModelData>.GetInstance.CurrentVersionInfo.MasterDataVersion);
		IsMasterLoaded = true;

		yield break;
	}
}
