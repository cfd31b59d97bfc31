/*
 * Card variant of the gacha animation. It keeps the drawn cards and the gacha id, then starts the
 * base sequence with one object per card and the tap-gated pattern stage enabled. Init_IE preloads
 * each card's details behind a loading icon. The pattern cut-in comes from a DrawLots draw on the
 * gacha-effect row matching the highest card rarity. Each card's rarity cut-in comes from grouping
 * its rarity_id, and the detail hooks use the card detail dialog.
 */
using System.Collections.Generic;

public class GachaAnimation_Card : AGachaAnimation
{
	#region Constants

	/// <summary>
	/// Indexed by the DrawLots result, or by 0 when no effect row applies; indices 3 to 8 all give
	/// PATTERN_3.
	/// </summary>
	private static readonly string[] GachaPatternCutIns =
	{
		"PATTERN_1",
		"PATTERN_2",
		"PATTERN_3",
		"PATTERN_3",
		"PATTERN_3",
		"PATTERN_3",
		"PATTERN_3",
		"PATTERN_3",
		"PATTERN_3",
	};

		/// <summary>
		/// Indexed by ConvertToCutInID, which returns 0, 1 or 2.
		/// </summary>
		private static readonly string[] GachaRarityCutIns =
	{
		"RARITY_1",
		"RARITY_2",
		"RARITY_3",
	};

	#endregion

	#region Private variables

	int GachaID;
	List<Models.UserCard> newCards = new List<Models.UserCard>();

	#endregion

	#region AGachaAnimation functions

	protected override string GachaObjectPath { get { return "UIAnimations/Gacha/GachaAnimation/GachaAnimationPrefab"; } }
	protected override string MiddleGachaObjectPath { get { return "UIAnimations/Gacha/GachaMiddleAnimation/GachaMiddleAnimationPrefab"; } }

	#endregion

	#region Public functions

	/// <summary>
	/// cards must not be null, since its Count is read here. The list is kept by reference and read
	/// again by each later hook.
	/// </summary>
	public UnityEngine.Coroutine PlayAnimation(List<Models.UserCard> cards, int gacha_id)
	{
		newCards = cards;
		GachaID = gacha_id;

		// Passing true makes START unskippable and waits for a tap before the pattern cut-in
		// plays.
		return PlayAnimation (newCards.Count, true);
	}

	#endregion

	#region Protected functions

	protected override System.Collections.IEnumerator Init_IE ()
	{
		DialogManager.OpenDialog_LoadingIcon ();

		if (newCards != null) {
			for (int i = 0; i < newCards.Count; i++) {
				if (newCards [i] != null) {
					// Preloads are awaited one after another, so the sequence waits until every
					// non-null card is ready.
					yield return MonoSingleton<DialogManager>.GetInstance.CardDetailController.PreloadCard (newCards [i].Card);
				}
			}
		}

		DialogManager.CloseDialog_LoadingIcon ();
	}

	protected override string GetPatternAnimationName ()
	{
		// Highest rarity_id among the cards. If every id is 0 or below, the maximum stays 0 and
		// pattern 0 is used.
		int max_rarity_id = 0;
		int patternIndex = 0;
		foreach (var currentCard in newCards) {
			if (max_rarity_id < currentCard.Card.rarity_id) {
				max_rarity_id = currentCard.Card.rarity_id;
			}
		}

		var gachaEffect = MonoSingleton<WebModelData>.GetInstance.MasterData.GachaEffects.GachaEffects;
		//UR以上だったりいたら演出が変わる
		if (max_rarity_id > 0) {
			// The effect row must match both this gacha and that rarity; with no match,
			// patternIndex stays 0.
			var findData = gachaEffect.Find (x => x.gacha_id == GachaID && x.rarity_id == max_rarity_id);

			if (findData != null) {
				//ここで抽選してスキップされている
				patternIndex = DrawLots (findData);
			}
		}
		return GachaPatternCutIns [patternIndex];
	}

	protected override string GetRarityAnimationName (int objectIndex)
	{
		var rarityGroupIndex = ConvertToCutInID (newCards [objectIndex].Card.rarity_id);
		return GachaRarityCutIns [rarityGroupIndex];
	}

	protected override void OpenDetailsOfObjectIndex (int objectIndex)
	{
        DialogManager.OpenDialog_CardDetails(newCards[objectIndex], true, true);
	}

	protected override bool IsDetailsLoading ()
	{
		return MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsLoading;
	}

	protected override bool IsDetailsOpen ()
	{
		// Still-loading counts as open, so a wait on this covers both phases of the dialog.
		return MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsOpen || MonoSingleton<DialogManager>.GetInstance.CardDetailController.IsLoading;
	}

	#endregion

	#region Private functions

	/// <summary>
	/// Example: rarity_id 2 gives 0 (RARITY_1), 4 gives 1 (RARITY_2), and 5 or 0 falls to the
	/// default, 2 (RARITY_3).
	/// </summary>
	int ConvertToCutInID(int rarity_id)
	{
		switch (rarity_id) {
		case 1:
		case 2:
		case 3:
			return 0;
		case 4:
			return 1;
		default:
			return 2;
		}
	}

	#endregion
}
