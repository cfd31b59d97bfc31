/*
 * Deck screen variant that, on activation, moves the shared header and background parts into its
 * own holders, passing scene_title when one is set, and returns them on deactivation only if it
 * took them.
 */
using UnityEngine;
using UnityEngine.UI;


public class MainUI_DeckEditionController: MainUI_DeckController {

	public GameObject header_holder;
	public GameObject fudda_holder;
	public Sprite scene_title;

	public override void OnMenuActivate()
	{
		base .OnMenuActivate ();
		m_UseBG = true;
		SimpleSingleton<MainSceneBGController>.GetInstance.SetHeaderParents (header_holder.transform, (null != scene_title), scene_title);
		SimpleSingleton<MainSceneBGController>.GetInstance.SetFuddaParents (fudda_holder.transform);
	}

	public override void OnLoseFocus ()
	{
		base.OnLoseFocus ();
		SimpleSingleton<MainSceneBGController>.GetInstance.SceneUIPartsLock = false;	// タップをできるようにしてもらう
	}

	public override void OnMenuDeactivate()
	{
		base.OnMenuDeactivate();
		if ( m_UseBG )
			SimpleSingleton<MainSceneBGController>.GetInstance.BackAllSceneParts ();
		m_UseBG = false;
	}
}
