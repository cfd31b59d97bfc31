/*
 * Plays a common UI sound effect when the attached Button or Toggle is used, mapping the
 * ClickSounds value chosen in the inspector to a Constants.UISEType through a static table. On a
 * Button, Awake registers OnButtonTapped on onClick, and OnPointerClick handles the
 * non-interactable case with a warning sound. OnToggleTapped must be wired to a toggle separately
 * and plays a sound only when the toggle turns on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonSound : MonoBehaviour, IPointerClickHandler
{
	public enum ClickSounds
	{
		None,
		Validate,
		Invalidate,
		Warning,
		GetItems,
		Change,
		Sell,
		LevelUp,
	}

	public enum ClickOtherSEs
	{
		None,
		Warning,
	}

	public ClickSounds ClickSound = ClickSounds.Validate;
	public ClickOtherSEs ClickOtherSE;
	private Button thisButton = null;

	/// <summary>
	/// None has no entry, so a lookup with it fails and plays nothing.
	/// </summary>
	private static readonly Dictionary<ClickSounds, Constants.UISEType> SEIdForClickSoundType =
		new Dictionary<ClickSounds, Constants.UISEType>() {
		{ ClickSounds.Validate, Constants.UISEType.Validate },
		{ ClickSounds.Invalidate, Constants.UISEType.Invalidate },
		{ ClickSounds.Warning, Constants.UISEType.Warning },
		{ ClickSounds.GetItems, Constants.UISEType.GetItems },
		{ ClickSounds.Change, Constants.UISEType.Change },
		{ ClickSounds.Sell, Constants.UISEType.Sell },
		{ ClickSounds.LevelUp, Constants.UISEType.LevelUp },
	};


	void Awake()
	{
		thisButton = gameObject.GetComponent<Button>();
		if (thisButton != null)
		{
			if (thisButton.onClick == null)
			{
				thisButton.onClick = new Button.ButtonClickedEvent();
			}
			thisButton.onClick.AddListener(OnButtonTapped);
		}
	}


	public void OnPointerClick(PointerEventData eventData)
	{
		if (thisButton != null)
		{
			// A disabled Button does not fire onClick, so this pointer handler is the only path
			// that can play a sound for a tap on it.
			if (ClickOtherSE == ClickOtherSEs.Warning && !thisButton.interactable)
			{
				if (ClickOtherSE == ClickOtherSEs.Warning)
				{
					SoundManager.PlayCommonSE(SEIdForClickSoundType[ClickSounds.Warning]);
				}
				return;
			}
		}
		else
		{
			// Without a Button component, Awake registered no listener, so the pointer click
			// itself plays the configured sound.
			Constants.UISEType seType = Constants.UISEType.None;
			if (ClickSound != ClickSounds.None)
			{
				if (SEIdForClickSoundType.TryGetValue(ClickSound, out seType))
				{
					SoundManager.PlayCommonSE(seType);
				}
			}
		}
	}

	public void OnButtonTapped()
	{
		Constants.UISEType seType = Constants.UISEType.None;
		if (ClickSound != ClickSounds.None)
		{
			if (SEIdForClickSoundType.TryGetValue(ClickSound, out seType))
			{
				SoundManager.PlayCommonSE(seType);
			}
		}
	}

	public void OnToggleTapped(bool value)
	{
		Constants.UISEType seType = Constants.UISEType.None;
		if (ClickSound != ClickSounds.None)
		{
			if (value == true)
			{
				if (SEIdForClickSoundType.TryGetValue(ClickSound, out seType))
				{
					SoundManager.PlayCommonSE(seType);
				}
			}
		}
	}
}
