/*
 * Gadget variant of the gacha animation. It keeps the drawn gadgets and the gacha id, then starts
 * the base sequence with one object per gadget and the pattern stage turned off, so a tap can skip
 * START. Init_IE preloads each gadget's details behind a loading icon. Each gadget's rarity cut-in
 * comes from grouping its rarity_id, and the detail hooks use the gadget detail dialog.
 */
using System.Collections.Generic;

public class GachaAnimation_Gadget : AGachaAnimation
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
		/// Indexed by ConvertToCutInID: 0 for rarity ids 1 to 3, 1 for 4, and 2 for any other id.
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
	List<Models.UserGadget> newGadgets = new List<Models.UserGadget>();

	#endregion

	#region AGachaAnimation functions

	protected override string GachaObjectPath { get { return "UIAnimations/Gacha/GachaGadgetAnimation/GachaGadgetAnimationPrefab"; } }
	protected override string MiddleGachaObjectPath { get { return "UIAnimations/Gacha/GachaMiddleAnimation/GachaMiddleAnimationPrefab"; } }

	#endregion

	#region Public functions

	/// <summary>
	/// gadgets must not be null, since its Count is read here. The list is kept by reference for
	/// the later hooks.
	/// </summary>
	public UnityEngine.Coroutine PlayAnimation(List<Models.UserGadget> gadgets, int gacha_id)
	{
		newGadgets = gadgets;
		GachaID = gacha_id;

		// With false, the base sequence skips the pattern stage, so GetPatternAnimationName is not
		// reached from it.
		return PlayAnimation (newGadgets.Count, false);
	}

	#endregion

	#region Protected functions

	protected override System.Collections.IEnumerator Init_IE ()
	{
		DialogManager.OpenDialog_LoadingIcon ();

		if (newGadgets != null) {
			for (int i = 0; i < newGadgets.Count; i++) {
				if (newGadgets [i] != null) {
					// Each non-null gadget's preload is awaited in turn before any prefab is
					// loaded.
					yield return MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.PreloadGadget (newGadgets [i].Gadget);
				}
			}
		}

		DialogManager.CloseDialog_LoadingIcon ();
	}

	protected override string GetPatternAnimationName ()
	{
		// Highest rarity_id among the gadgets; ids of 0 or below keep pattern 0.
		int max_rarity_id = 0;
		int patternIndex = 0;
		foreach (var currentGadget in newGadgets) {
			if (max_rarity_id < currentGadget.Gadget.rarity_id) {
				max_rarity_id = currentGadget.Gadget.rarity_id;
			}
		}

		var gachaEffect = MonoSingleton<WebModelData>.GetInstance.MasterData.GachaEffects.GachaEffects;
		//UR以上だったりいたら演出が変わる
		if (max_rarity_id > 0) {
			// The effect row must match both this gacha and that rarity; with no match, the first
			// pattern is returned.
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
		// Example: rarity_id 4 maps to group 1, which gives RARITY_2.
		var rarityGroupIndex = ConvertToCutInID (newGadgets [objectIndex].Gadget.rarity_id);
		return GachaRarityCutIns [rarityGroupIndex];
	}

	protected override void OpenDetailsOfObjectIndex (int objectIndex)
	{
		DialogManager.OpenDialog_GadgetDetails(newGadgets[objectIndex], true, true);
	}

	protected override bool IsDetailsLoading ()
	{
		return MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsLoading;
	}

	protected override bool IsDetailsOpen ()
	{
		// Loading counts as open, so a wait on this covers the dialog while it loads and while it
		// is shown.
		return MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsOpen || MonoSingleton<DialogManager>.GetInstance.GadgetDetailController.IsLoading;
	}

	#endregion

	#region Private functions

	/// <summary>
	/// Example: rarity_id 3 gives 0, 4 gives 1, and 7 falls to the default, 2.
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
