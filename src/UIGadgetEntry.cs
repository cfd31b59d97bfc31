/*
 * Shows one gadget as a tappable icon. The UserGadget overload goes through the model overload,
 * which clears the gadget, lock overlays and selection mark. It then reloads the illustration and
 * level only for a new model. The UserGadget is stored after that, so Refresh can show its
 * favourite mark. Lock overlays come from a flag mask, and the holder character and equipped state
 * are only stored for others to read. Taps go out through OnTapped, and a long press opens the
 * details once the tutorial is finished.
 */
using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gadget icon: illustration, level, favourite mark and one lock overlay; tap raises OnTapped and a long press opens
/// the gadget details. An equipped icon remembers the character holding it, for the specific skill.
/// </summary>
public class UIGadgetEntry : IconBase
{
	public Image IllustrationImage;
	public Text LevelText;
	public GameObject FavoriteIcon;
	public GameObject Lock_InDeck;
	public GameObject Lock_InFavorite;
	public GameObject Lock_Base;
	public GameObject Lock_Material;
	public Image SelectedIcon;

	[Flags]
	public enum LockMask
	{
		None = 0,
		/// <summary>
		/// Flags start at bit 1, so None is the only zero value; for example Base|InDeck is 8|2 =
		/// 10.
		/// </summary>
		Lock_InDeck = 1 << 1,
		Lock_InFavorite = 1 << 2,
		Lock_Base = 1 << 3,
		Lock_Material = 1 << 4
	}

	public GadgetDataModel GadgetModel { get; private set; }
	public UserGadget Gadget { get; private set; }
	public int lockMask { get; private set; }
	public int CharacterHolderID { get; private set; }
	public bool IsEquipped { get; private set; }

	public event Action<UIGadgetEntry> OnTapped;

	public void Initialize(UserGadget gadget)
	{
		// The model overload sets Gadget to null, so Gadget must be assigned after it and Refresh
		// run again for the favourite mark.
		Initialize((GadgetDataModel)gadget);
		Gadget = gadget;
		Refresh();
	}

	public void Initialize(GadgetDataModel model)
	{
		Gadget = null;
		ClearLockMask();
		SetSelectedIcon(false);
		// Passing the same model again skips reloading the sprite and level; null keeps whatever
		// was shown before.
		if (model != null && model != GadgetModel)
		{
			GadgetModel = model;
			AssetLoader.LoadToSprite(IllustrationImage, model.Gadget.IllustrationPath);
			LevelText.text = model.level.ToString();
		}
		Refresh();
	}

	public void Refresh()
	{
		FavoriteIcon.SetActiveSafe(Gadget != null && Gadget.IsFavorite);
	}

	public void SetCharacterHolderID(int characterID, bool equipped)
	{
		CharacterHolderID = characterID;
		IsEquipped = equipped;
	}

	public void ClearCharacterHolderID()
	{
		SetCharacterHolderID(0, false);
	}

	public void ClearLockMask()
	{
		SetLockMask(LockMask.None);
	}

	// One overlay shows, by priority Base, Material, InDeck, InFavorite.
	public void SetLockMask(LockMask mask)
	{
		lockMask = (int)mask;
		Lock_Base.SetActiveSafe((mask & LockMask.Lock_Base) != 0);
		// This reads Lock_Base's state just set above, so Lock_Base must be set first.
		Lock_Material.SetActiveSafe(!Lock_Base.activeSelf && (mask & LockMask.Lock_Material) != 0);
		Lock_InDeck.SetActiveSafe((mask & (LockMask.Lock_Base | LockMask.Lock_Material)) == 0 && (mask & LockMask.Lock_InDeck) != 0);
		// InFavorite shows only as the sole flag; InDeck|InFavorite (6) shows just the InDeck
		// overlay.
		Lock_InFavorite.SetActiveSafe(mask == LockMask.Lock_InFavorite);
	}

	public void SetSelectedIcon(bool visible)
	{
		SelectedIcon.gameObject.SetActive(visible);
	}

	public void ClearEvents()
	{
		OnTapped = null;
	}

	public void OnTap()
	{
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);
		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}

	public void OnLongPress()
	{
		// Long presses are ignored until the tutorial is finished or while no model was given.
		if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished || GadgetModel == null)
		{
			return;
		}
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);
		DialogManager.OpenDialog_GadgetDetails(this);
	}
}
