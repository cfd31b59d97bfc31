/*
 * Sets up the battle scene. In Awake a tips dialog opens and stays open until WorldManager reports
 * ready, and debug builds also load the debug UI scene. Start shows a loading icon only if the
 * world is still not ready, and it registers a debug action that toggles the visibility of hitbox
 * colliders.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Scenes.BattleMain.OctoSprite;
using Scenes.BattleMain;
using Random = UnityEngine.Random;

public class BattleSceneController : ASceneController
{
	protected override void Awake () {
		base.Awake ();
        StartCoroutine(Tips_IE());
        
        if (Debug.isDebugBuild)
            SceneHelper.AddSceneIfNotLoaded("BattleUIDebugScene");
	}
	
	IEnumerator Tips_IE(){
		DialogManager.OpenDialog_Tips ();
		
		while (!WorldManager.GetInstance.IsReady)
			yield return null;
		
		DialogManager.CloseDialog_Tips ();
	}
	
	void Start () {
		StartCoroutine (DisplayLoadingIcon_IE ());
		
		DebugValuesWatcher.AddAction (ToggleColliderVisual, "Toggle colliders");
	}
	
	void ToggleColliderVisual () {
		AHitbox.isColliderVisible = !AHitbox.isColliderVisible;
	}
	
	IEnumerator DisplayLoadingIcon_IE(){
		if(!WorldManager.GetInstance.IsReady) {
			
			DialogManager.OpenDialog_LoadingIcon ();
			
			while (!WorldManager.GetInstance.IsReady) {
				yield return null;
			}
			
			DialogManager.CloseDialog_LoadingIcon ();
		}
	}
}
