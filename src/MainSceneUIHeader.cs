/*
 * Sets up the scene header's title image at the sprite's native size, hiding it for a null sprite,
 * and turns the help object on or off; missing references are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainSceneUIHeader : MonoBehaviour {

	public Image scene_title_img;
	public GameObject help;

	public void SetSceneTitleImg(Sprite spr)
	{
		if(scene_title_img != null){
			if(spr != null){
				scene_title_img.enabled = true;
				scene_title_img.sprite = spr;
				scene_title_img.SetNativeSize();
			}else{
				scene_title_img.enabled = false;
			}
		}
	}

	public void SetHelpButtonEnabled(bool enabled)
	{
		if(help != null){
			help.SetActive(enabled);
		}
	}
}
