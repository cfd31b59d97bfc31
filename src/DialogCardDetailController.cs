using System;
using System.Collections;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail dialog for one card: its stats with passive bonuses, luck and rarity (UIObjectDetails), its skills, the NEW
/// mark (cleared once seen) and, for an owned card, the favourite toggle kept on this device.
/// </summary>
public class DialogCardDetailController : ADialog
{
    public UIObjectDetails Details;

    public RawImage Illustration;

    public GameObject NewContainer;

    public Text PassiveSkill_Name;

    public Text PassiveSkill_Description;

    public Toggle FavoriteToggle;

    private PlayerCharacterModel Card;

    private UICardEntry CardEntry;

    private UserCard UserCard
    {
        get { return Card as UserCard; }
    }

    public event Action<UICardEntry> OnChangeStatus;

    public bool IsLoading { get; private set; }

    /// <summary>
    /// This runs on DialogManager because Unity won't start a coroutine on an inactive object, and
    /// this dialog may be inactive while closed.
    /// </summary>
    public Coroutine PreloadCard(MasterData_Card card)
    {
        return MonoSingleton<DialogManager>.GetInstance.StartCoroutine(PreloadCard_IE(card));
    }

    private IEnumerator PreloadCard_IE(MasterData_Card card)
    {
        yield return AssetLoader.LoadAssetAsync<Texture>(card.PortraitPath);
    }

    public void Open(UICardEntry cardEntry)
    {
        CardEntry = cardEntry;
        // The owned card, when there is one, is shown rather than the entry's character model.
        Open(cardEntry.Card != null ? cardEntry.Card : cardEntry.CharacterModel, false, false);
    }

    public void Open(PlayerCharacterModel characterModel)
    {
        CardEntry = null;
        // This is cleared so a favourite change can't refresh an entry from an earlier opening.
        Open(characterModel, false, false);
    }

    public Coroutine Open(PlayerCharacterModel characterModel, bool playAnim, bool skipTransition)
    {
        return MonoSingleton<DialogManager>.GetInstance.StartCoroutine(Open_IE(characterModel, skipTransition));
    }

    private IEnumerator Open_IE(PlayerCharacterModel characterModel, bool skipTransition)
    {
        // The loading icon is counted, and this open is matched by the close at the end.
        DialogManager.OpenDialog_LoadingIcon();
        IsLoading = true;
        Card = characterModel;
        Details.Initialize(characterModel, true);
        yield return AssetLoader.LoadToRawImage(Illustration, characterModel.Card.PortraitPath);

        // Only the first passive skill is shown. A card without one gets the localized placeholder
        // texts.
        MasterData_PassiveSkill skill = characterModel.PassiveSkills.Count > 0 ? characterModel.PassiveSkills[0] : null;
        PassiveSkill_Name.text = skill != null ? skill.skill_name : Localization.Get("Dialog_ObjectDetails_NoSkillName");
        PassiveSkill_Description.text = skill != null ? skill.description : Localization.Get("Dialog_ObjectDetails_NoSkillDescription");

        // The favourite toggle is shown only for an owned card.
        FavoriteToggle.gameObject.SetActive(UserCard != null);
        if (UserCard != null)
        {
            // Setting isOn may call OnToggle, which does nothing because the value already equals
            // IsFavorite.
            FavoriteToggle.isOn = UserCard.IsFavorite;
        }

        // NEW shows this one time and is then stored on the device as seen.
        bool isNew = PlayerPrefsHelper.IsCardNew(characterModel.Card);
        NewContainer.SetActiveSafe(isNew);
        if (isNew)
        {
            PlayerPrefsHelper.SetCardNotNew(characterModel.Card);
        }
        // The dialog appears only once the portrait and all texts are set.
        base.Open(false, skipTransition);
        IsLoading = false;
        DialogManager.CloseDialog_LoadingIcon();
    }

    public void OnToggle(bool toggleValue)
    {
        SoundManager.PlayCommonSE(Constants.UISEType.Validate);
        if (UserCard != null && toggleValue != UserCard.IsFavorite)
        {
            UserCard.IsFavorite = toggleValue;
            if (CardEntry != null)
            {
                CardEntry.Refresh();
            }
            if (OnChangeStatus != null)
            {
                // When the dialog was opened from a model, CardEntry is null here.
                OnChangeStatus(CardEntry);
            }
        }
    }
}
