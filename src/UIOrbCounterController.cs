/*
 * Shows the user's total purchase item count. While enabled, it re-reads the count each time the
 * dialog manager's shop controller reports a finished shop action, and it unsubscribes when
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOrbCounterController : MonoBehaviour
{
	public Text OrbCount;

	private void OnEnable()
	{
		RefreshValues();
		MonoSingleton<DialogManager>.GetInstance.ShopController.OnShopActionFinished += RefreshValues;
	}

	private void OnDisable()
	{
		// Skips unsubscribing when the manager or its shop controller no longer exists.
		if (ASingleton<DialogManager>.HasInstance() && MonoSingleton<DialogManager>.GetInstance.ShopController != null)
		{
			MonoSingleton<DialogManager>.GetInstance.ShopController.OnShopActionFinished -= RefreshValues;
		}
	}

	private void RefreshValues()
	{
		OrbCount.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount().ToString();
	}

	public void OnTap_Add()
	{
		DialogManager.OpenDialog_Shop();
	}
}
