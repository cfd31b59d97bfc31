/*
 * Skill cut-in that shows a background picked by the entity's element and the character's skill
 * bust image. PreloadForEntity loads both textures ahead of time into per-entity caches while it
 * holds a WorldManager loading lock. LaunchAnimation(entity) reads the caches and loads anything
 * missing synchronously, then plays the animator cut-in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CutInController_Skill : CutInController_Animator
{
	public RawImage BGImage;
	public List<RawImage> CharacterImages;
	
	public List<Image> SkillNameImages;
	
	public Dictionary<EntityController, Texture> bgImages = new Dictionary<EntityController, Texture>();
	public Dictionary<EntityController, Texture> characterImages = new Dictionary<EntityController, Texture>();
	
	public Coroutine PreloadForEntity(EntityController entity){
		if (entity != null) {
			// The coroutine runs on WorldManager because this object is normally inactive between
			// plays and could not host it.
			return WorldManager.GetInstance.StartCoroutine(PreloadForEntity_IE(entity));
		} else {
			return null;
		}
	}
	
	IEnumerator PreloadForEntity_IE(EntityController entity){
		WorldManager.GetInstance.AddLoadingLock(this);

		// An entity without a model or master card loads nothing, but the lock is still taken and
		// released.
		if (entity != null && entity.ModelCharacter!=null && entity.ModelCharacter.MasterCard!=null) {

			var path = GetBGPathForElement (entity.Element);
			var operation = AssetLoader.LoadAssetAsync<Texture>(path);
	        
			if(operation !=null && !operation.IsDone())
				yield return operation;

			bgImages[entity] = operation.GetAsset<Texture>();
	        
			path = entity.ModelCharacter.MasterCard.SkillBustPath;
			if(!string.IsNullOrEmpty(path)){
		        operation = AssetLoader.LoadAssetAsync<Texture>(path);
		        
				if(operation !=null && !operation.IsDone())
					yield return operation;

				characterImages[entity] = operation.GetAsset<Texture>();
			}
		}
		
		WorldManager.GetInstance.ReleaseLoadingLock(this);
	}

	string GetBGPathForElement(ApiConstants.CardElements element){
		// Element value 3 gives "Textures/SkillBGs/battle_skill_bg_03". The 0 is literal text, so
		// 12 gives "battle_skill_bg_012".
		return string.Format ("Textures/SkillBGs/battle_skill_bg_0{0}", (int)element);
	}

	Texture GetBGImage(EntityController entity){
		Texture BGImg = null;

		// A cached null counts as missing, so a failed preload is tried again synchronously here.
		if (!bgImages.TryGetValue (entity, out BGImg) || BGImg == null) {

			var path = GetBGPathForElement(entity.Element);
			BGImg = AssetLoader.LoadAsset<Texture>(path);
		}

		return BGImg;
	}

	Texture GetCharacterImage(EntityController entity){
		Texture charaImg = null;
		
		if (!characterImages.TryGetValue (entity, out charaImg) || charaImg == null) {
			
			charaImg = AssetLoader.LoadAsset<Texture> (entity.ModelCharacter.MasterCard.SkillBustPath);
		}
		
		return charaImg;
	}
	
	public Coroutine LaunchAnimation(EntityController entity){
		if (entity != null) {

			BGImage.texture = GetBGImage(entity);
			
			var charaImg = GetCharacterImage(entity);
			
			// Every character image slot gets the same texture. A null entity keeps the previous
			// textures.
			for (int i = 0; i < CharacterImages.Count; i++) {
				CharacterImages[i].texture=charaImg;
			}
		}
		
		return LaunchAnimation();
	}
}
