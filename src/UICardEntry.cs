/*
 * Displays a card icon for a user card or a bare character model: portrait, element frame and
 * background, rarity stars, level, favorite marker, and lock overlays chosen by a bit mask.
 * Initialize stores the model, clears the lock mask and selection, reloads the visuals only when
 * the model object changes, and then calls Refresh. A tap plays a sound and raises OnTapped. A
 * long press, once the tutorial is finished, plays the character's voice and opens a details
 * dialog; on exchange menus it first sets level and luck from shop data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Models;

public class UICardEntry : IconBase
{
	public List<GameObject> RarityStars = new List<GameObject>();
	public Button CardButton;
	public Image PortraitImage;
	public Image BGImage;
	public Image FrameImage;
	public GameObject FavoriteIcon;

	/// <summary>デッキ編成中・強化対象・進化対象などの時のロック</summary>
	public GameObject Lock_InDeck;
	/// <summary>お気に入り</summary>
	public GameObject Lock_InFavorite;
	/// <summary>ベースとして選択されている</summary>
	public GameObject Lock_Base;
	/// <summary>素材として選択されている</summary>
	public GameObject Lock_Material;
	/// <summary>超絶凸可能なカードを選択でオブジェクト有効</summary>
	public GameObject Lock_Luck;
	/// <summary>素材かベースとして選択されている場合に無効に出来る</summary>
	public GameObject Lock_Same;

	/// <summary>ロック文言（デッキ編成中）</summary>
	public Image Lock_InDeck_Text;
	/// <summary>ロック文言（お気に入り）</summary>
	public Image Lock_InFavorite_Text;
	/// <summary>ロック文言（ベースとして選択されている）</summary>
	public Image Lock_Base_Text;
	/// <summary>ロック文言（素材として選択されている）</summary>
	public Image Lock_Material_Text;
	/// <summary>ロック文言（超絶凸可能なカードを選択でオブジェクト有効）</summary>
	public Image Lock_Luck_Text;
	/// <summary>ロック文言（素材かベースとして選択されている場合に無効に出来る）</summary>
	public Image Lock_Same_Text;

	public LongPressEventTrigger press_trigger;
	public Image SelectedIcon;
	public GameObject LevelObject;
	public Text LevelText;

	public LuckIcon level;

	/// <summary>
	/// Holds the last requested portrait path so the same sprite is not loaded twice in a row.
	/// </summary>
	private string loadedPortraitPath = string.Empty;

	/// <summary>lock_mask</summary>
	public enum LockMask
	{
		/// <summary>
		/// Each value is a single bit starting from 2, so values can be combined with |, but
		/// refreshLockMask still shows only one overlay.
		/// </summary>
		None = 0,

		/// <summary>デッキ編成中:2</summary>
		Lock_InDeck = 1 << 1,

		/// <summary>お気に入り:4</summary>
		Lock_InFavorite = 1 << 2,

		/// <summary>ベースとして選択されている:8</summary>
		Lock_Base = 1 << 3,

		/// <summary>素材として選択されている:16</summary>
		Lock_Material = 1 << 4,

		/// <summary>超絶凸可能なカードを選択でオブジェクト有効:32</summary>
		Lock_Luck = 1 << 5,

		/// <summary>素材かベースとして選択されている場合に無効に出来る:64</summary>
		Lock_Same = 1 << 6
		
	}

	public PlayerCharacterModel CharacterModel { get; private set; }
	public UserCard Card { get; private set; }
	public int lockMask { get; private set; }

	public void SetPressTriggerTime(float time)
	{
		if (press_trigger != null)
		{
			press_trigger.DurationTime = time;
		}
	}

	public void Initialize(UserCard card)
	{
		Card = card;

		PlayerCharacterModel model = null;
		if (Card != null)
		{
			model = Card;
		}

		initializeInternal(model);
	}

	public void Initialize(PlayerCharacterModel characterModel)
	{
		// Clearing Card makes Refresh hide the favorite icon and makes OnLongPress take the
		// character-model branch.
		Card = null;
		initializeInternal(characterModel);
	}

	public void initializeInternal(PlayerCharacterModel characterModel)
	{
		ClearLockMask();
		SetSelectedIcon(false);

		if (characterModel != null)
		{
			// This is a reference comparison. Passing the same model object again skips the visual
			// reload, so changes made to that object in place are not redrawn here, although
			// Refresh still runs.
			if (characterModel != CharacterModel)
			{
				CharacterModel = characterModel;
				if (loadedPortraitPath != CharacterModel.Card.PortraitPath)
				{
					loadedPortraitPath = CharacterModel.Card.PortraitPath;
					AssetLoader.LoadToSprite(PortraitImage, CharacterModel.Card.PortraitPath);
				}
				FrameImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardFrameForElement(CharacterModel.Card.Element);
				BGImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardBGForElement(CharacterModel.Card.Element);

				level.Create(CharacterModel.level, CharacterModel.MaxLevel);
				if (level.IsMax)
				{
					LevelText.enabled = false;
				}
				else
				{
					LevelText.enabled = true;
				}
				setRarity(CharacterModel.Card.rarity_id);
			}
		}
		Refresh();
	}

	public void Refresh()
	{
		if (Card != null)
		{
			FavoriteIcon.SetActiveSafe(Card.IsFavorite);
		}
		else
		{
			FavoriteIcon.SetActiveSafe(false);
			// A bare character model never keeps a lock overlay, because the mask is cleared on
			// each Refresh.
			ClearLockMask();
		}
	}

	/// <summary>
	/// フィルターマスクをクリアする
	/// </summary>
	public void ClearLockMask()
	{
		SetLockMask(LockMask.None);
	}

	/// <summary>
	/// フィルターマスクをセットする
	/// </summary>
	/// <param name="mask"></param>
	public void SetLockMask(LockMask mask)
	{
		lockMask = (int)mask;
		refreshLockMask();
	}

	/// <summary>
	/// フィルターマスクをセットする
	/// </summary>
	/// <param name="mask"></param>
	/// <param name="no_enabled_tap"></param>
	public void SetLockMask(UICardEntry.LockMask mask, bool no_enabled_tap)
	{
		lockMask = (int)mask;
		refreshLockMask(no_enabled_tap);
	}

	/// <summary>
	/// lock_maskに関連するカードIconオブジェクトのおやすみ
	/// </summary>
	private void refreshLockMask()
	{
		// The default keeps the overlay image enabled and its text a raycast target, so the
		// overlay covers the card and intercepts taps.
		refreshLockMask(true);
	}

	/// <summary>
	/// lock_maskに関連するカードIconオブジェクトのおやすみ
	/// もしものときに選択可能にも出来る
	/// </summary>
	private void refreshLockMask(bool no_enabled_tap)
	{
		Lock_InDeck.SetActiveSafe(false);
		Lock_InFavorite.SetActiveSafe(false);
		Lock_Base.SetActiveSafe(false);
		Lock_Material.SetActiveSafe(false);
		Lock_Luck.SetActiveSafe(false);
		Lock_Same.SetActiveSafe(false);

		// Only the first matching bit gets an overlay, checked in the order Base, Material,
		// InDeck, InFavorite, Same, and Lock_Luck is never shown here. For example, mask 2|16 = 18
		// shows only the Material overlay.
		if ( ( lockMask & (int)LockMask.Lock_Base ) > 0)
		{
			Lock_Base.SetActiveSafe(true);
			// False disables the overlay image, so it is neither drawn nor hit, and also disables
			// the text's raycast, so the card beneath can receive the tap.
			Lock_Base.GetComponent<Image>().enabled = no_enabled_tap;
			if(Lock_Base_Text != null)
			{
				Lock_Base_Text.raycastTarget = no_enabled_tap;
			}
		}
		else if( ( lockMask & (int)LockMask.Lock_Material ) > 0)
		{
			Lock_Material.SetActiveSafe(true);
			Lock_Material.GetComponent<Image>().enabled = no_enabled_tap;
			if (Lock_Material_Text != null)
			{
				Lock_Material_Text.raycastTarget = no_enabled_tap;
			}
		}
		else if( ( lockMask & (int)LockMask.Lock_InDeck ) > 0)
		{
			Lock_InDeck.SetActiveSafe(true);
			Lock_InDeck.GetComponent<Image>().enabled = no_enabled_tap;
			if(Lock_InDeck_Text != null)
			{
				Lock_InDeck_Text.raycastTarget = no_enabled_tap;
			}
		}
		else if( ( lockMask & (int)LockMask.Lock_InFavorite ) > 0)
		{
			Lock_InFavorite.SetActiveSafe(true);
			Lock_InFavorite.GetComponent<Image>().enabled = no_enabled_tap;
			if(Lock_InFavorite_Text != null)
			{
				Lock_InFavorite_Text.raycastTarget = no_enabled_tap;
			}
		}
		else if( ( lockMask & (int)LockMask.Lock_Same ) > 0)
		{
			Lock_Same.SetActiveSafe(true);
			Lock_Same.GetComponent<Image>().enabled = no_enabled_tap;
			if(Lock_Same_Text != null)
			{
				Lock_Same_Text.raycastTarget = no_enabled_tap;
			}
		}
	}

	/// <summary>
	/// 選択中のアイコンアニメのおやすみ
	/// </summary>
	/// <param name="visible"></param>
	public void SetSelectedIcon(bool visible)
	{
		SelectedIcon.gameObject.SetActive(visible);
	}

	public void ClearEvents()
	{
		OnTapped = null;
	}

	public void SetInteractive(bool interactive)
	{
		CardButton.interactable = interactive;
	}

	public void OnTap()
	{
		// The sound plays even when no listener is attached.
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);

		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}

	public void OnLongPress()
	{
		if (!SimpleSingleton<TutorialManager>.GetInstance.IsFinished)
		{
			return;
		}
		SoundManager.PlayCommonSE(Constants.UISEType.Validate);
		if (CharacterModel != null)
		{
			if(CharacterModel.Card == null ) return;
			int charaId = CharacterModel.Card.character_id;
			UISoundHelper.VoicePlay(charaId, "chara_launch");

			if (Card != null)
			{
				// An entry backed by a UserCard passes itself to the dialog, while a model-only
				// entry passes its model.
				DialogManager.OpenDialog_CardDetails(this);
			}
			else if (CharacterModel != null)
			{
				// With no current menu, the dialog opens with the model's existing level and luck.
				if (MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu == null)
				{
					DialogManager.OpenDialog_CardDetails(CharacterModel);
					return;
				}
				else if (MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu.MenuType == UIMenuDefinitions.Menu.ExchangePoint ||
				         MonoSingleton<UIMenuManager>.GetInstance.CurrentMenu.MenuType == UIMenuDefinitions.Menu.EventType01_Exchange)
				{
					// On exchange menus, the shop entry for this card sets the previewed level and
					// luck. If min equals max, max is used, or 1 when max is 0 or below. If they
					// differ, max is used. Both results are then capped at the card's limits; for
					// example, min 1 and max 99 with MaxLevel 80 gives level 80. These writes
					// change the model object itself.
					var shopObject = MonoSingleton<WebModelData>.GetInstance.MasterData.ShopObjects.ShopObjects.Find(x => x.object_id == CharacterModel.Card.card_id);
					if (shopObject != null)
					{
						if (shopObject.max_level == shopObject.min_level)
						{
							CharacterModel.level = (shopObject.max_level <= 0) ? 1 : shopObject.max_level;
						}
						else
						{
							CharacterModel.level = shopObject.max_level;
						}
						if (CharacterModel.level > CharacterModel.MaxLevel) CharacterModel.level = CharacterModel.MaxLevel;

						if (shopObject.max_luck == shopObject.min_luck)
						{
							CharacterModel.luck = (shopObject.max_luck <= 0) ? 1 : shopObject.max_luck;
						}
						else
						{
							CharacterModel.luck = shopObject.max_luck;
						}
						if (CharacterModel.luck > CharacterModel.Card.max_luck) CharacterModel.luck = CharacterModel.Card.max_luck;
					}
				}
				DialogManager.OpenDialog_CardDetails(CharacterModel);
			}
		}
	}

	private void setRarity(int rarityNum)
	{
		// Star i is shown when i < rarityNum, so rarity 3 lights stars 0 to 2. A rarity above the
		// list count simply lights every star.
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive((i < rarityNum));
		}
	}

	public event Action<UICardEntry> OnTapped;
}
