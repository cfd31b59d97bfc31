/*
 * Draws one collection cell. Initialize compares the new card and display flag with the stored
 * ones and redraws only on change. It shows either the card art (frame and background chosen by
 * element, portrait loaded asynchronously) or the Cache placeholder. A long press opens the card
 * details dialog for a character model built from the card.
 */
using static Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainUI_CardCollectionEntry : MonoBehaviour
{
	public UnityEngine.UI.Image BGImage;
	public UnityEngine.UI.Image PortraitImage;
	public UnityEngine.UI.Image FrameImage;

	public GameObject ValidDataContainer;
	public GameObject Cache;
    
	Models.MasterData_Card Card;
    bool IsDisplayed;

	Models.PlayerCharacterModel	CharacterModel = null;
    
	public void Initialize(Models.MasterData_Card card, bool isDisplayed)
	{
		// A null card or a false flag shows the placeholder; the stored fields are updated
		// afterwards in both cases.
		if (card != Card || isDisplayed != IsDisplayed)
		{  
			if (card != null && isDisplayed != false)
			{
		        StartCoroutine(Initialize_IE(card));
			}
			else
			{
				ValidDataContainer.gameObject.SetActive(false);
                Cache.gameObject.SetActive(true);
			}            
        }

        Card = card;
        IsDisplayed = isDisplayed;
    }

    IEnumerator Initialize_IE(Models.MasterData_Card card)
    {
		FrameImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardFrameForElement(card.Element);
		BGImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetCardBGForElement(card.Element);

        // Containers switch before the portrait load completes, so the previous portrait sprite
        // stays visible until the new one is assigned.
        ValidDataContainer.gameObject.SetActive(true);
        Cache.gameObject.SetActive(false);

		var task = AssetLoader.LoadAssetAsync<Sprite>(card.PortraitPath);
		yield return task;
		PortraitImage.sprite = task.GetAsset<Sprite>();
	}

	public void OnLongPress()
	{
		SoundManager.PlayCommonSE(UISEType.Validate);

		// Built on the first long press and reused afterwards, at the card's max level and max
		// luck with the player's level for that card.
		if (CharacterModel == null)
		{
			int characterLevel = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterLevelForCard(Card);
			CharacterModel = new Models.PlayerCharacterModel(Card, Card.max_level, characterLevel, Card.max_luck);
		}

		if (CharacterModel != null)
		{
			int characterID = CharacterModel.Card.character_id;
			UISoundHelper.VoicePlay(characterID, "chara_launch");
			DialogManager.OpenDialog_CardDetails(CharacterModel);
		}
	}

}
