/*
 * Result screen after a gacha draw. DoGachaResult shows stones, then cards, then gadgets, one
 * pooled row at a time, waiting for each row's animation, and then shows an OK dialog for each
 * qualifying bonus. While the sequence runs, OnTap_Next turns on skip mode for the rest of the
 * rows; after it ends, OnTap_Next closes the menu. Deactivating the menu returns all rows to the
 * pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainUI_GachaResultController : AUIMenuEventListener
{
	public MainUI_GachaResultEntry EntryPrefab;
	public Transform Holder;

	PoolSystem<MainUI_GachaResultEntry> entryPool = new PoolSystem<MainUI_GachaResultEntry>();

	public bool IsInAnimation { get; private set; }
	public bool IsInSkipMode { get; private set; }

	public override Coroutine Initialize ()
	{
		//11枚は重くなるから事前生成だけしとこ
		entryPool.GeneratePoolFromPrefab (EntryPrefab, 11, Holder);

		return base.Initialize ();
	}

	public override void OnMenuDeactivate ()
	{
		base.OnMenuDeactivate ();
		// Hides every row, so the next result starts with an empty holder.
		entryPool.DeactivateAll ();
	}

	/// <summary>
	/// カード積の結果を一列にA, A, B, B, C, Dみたいに並ぶ処理
	/// </summary>
	public Coroutine DoGachaResult (
		List<Models.UserCard> cards, 
		List<Models.UserGadget> gadgets, 
		List<Models.UserStone> stones, 
		List<Models.MasterData_GachaBonus> bonuses
	)
	{
		return StartCoroutine (DoResult_IE (cards, gadgets, stones, bonuses));
	}

	public void OnTap_Next ()
	{
		//遷移中だったらスキップ出来る
		if (IsInAnimation) {
			// Skip mode lasts until the next DoResult_IE resets it, and makes every remaining row
			// jump to its final frame.
			IsInSkipMode = true;
		} else {
			MonoSingleton<UIMenuManager>.GetInstance.CloseCurrentMenu ();
		}
	}

	/// <summary>
	/// アニメーションを走らせる
	/// </summary>
	IEnumerator DoEntryAnim (MainUI_GachaResultEntry entry)
	{
		//スキップ中
		if (IsInSkipMode) {
			// In skip mode a row is shown in its end state without waiting for it.
			entry.SkipAnimation ();
		} else {
			entry.DoAnimation ();

			//動いてる間する
			while (entry.IsPlaying) {
				
				//スキップ中なら終わらすようにする
				if (IsInSkipMode) {
					// SkipAnimation repeats every frame until the row's own coroutine sees the
					// state reach its end and clears IsPlaying.
					entry.SkipAnimation ();
				}

				yield return null;
			}
		}
	}

	IEnumerator DoResult_IE (
		List<Models.UserCard> cards, 
		List<Models.UserGadget> gadgets, 
		List<Models.UserStone> stones, 
		List<Models.MasterData_GachaBonus> bonuses
	)
	{
		IsInAnimation = true;
		IsInSkipMode = false;

		//Stone
		if (stones != null) {
			for (int i = 0; i < stones.Count; i++) {
				var entry = entryPool.Get();
				entry.Initialize (stones [i].Stone, stones [i].num);
				entry.gameObject.SetActive (true);

				yield return StartCoroutine (DoEntryAnim (entry));
			}
		}

		//Cards
		if (cards != null) {
			for (int i = 0; i < cards.Count; i++) {
				var entry = entryPool.Get();
				entry.Initialize (cards [i]);
				entry.gameObject.SetActive (true);

				yield return StartCoroutine (DoEntryAnim (entry));
			}
		}

		//Gadgets
		if (gadgets != null) {
			for (int i = 0; i < gadgets.Count; i++) {
				var entry = entryPool.Get();
				entry.Initialize (gadgets [i]);
				entry.gameObject.SetActive (true);

				yield return StartCoroutine (DoEntryAnim (entry));
			}
		}

		if (bonuses != null) {
			for (int i = 0; i < bonuses.Count; i++) {
				// Bonuses with object_type 1 get no dialog. Each other bonus is looked up as an
				// item and shown in turn, waiting until its OK dialog closes; skip mode does not
				// shorten these dialogs.
				if (bonuses [i].object_type != 1) {
					var item = MonoSingleton<WebModelData>.GetInstance.MasterData.Items.GetItemForItemID (bonuses [i].object_id);
					var exContent = string.Format (Localization.Get ("Gasha_Text_Omake"), bonuses [i].num, item.name);
					DialogManager.OpenDialog_OK (exContent);

					while (MonoSingleton<DialogManager>.GetInstance.OKController.IsOpen) {
						yield return null;
					}
				}
			}
		}

		// From here on, OnTap_Next closes the menu instead of skipping.
		IsInAnimation = false;
	}
}
