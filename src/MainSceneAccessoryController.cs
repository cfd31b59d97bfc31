/*
 * Holds main scene UI references and shows the story button while show requests outnumber hide
 * requests.
 */
using UnityEngine;

public class MainSceneAccessoryController : SimpleSingleton<MainSceneAccessoryController>
{
	public MainSceneModelLoader ModelLoader;
	public UIBackButtonController BackButtonController;
	public bool eventSceneCheck = false;

	private int storyVisibilityLock = 0;
	public UIStoryButtonController StoryButtonController;

	public void SetStoryButtonVisible(bool visible)
	{
		// Example: true, true, false leaves 1, so the button stays visible. False at 0 gives -1,
		// clamped to 0, so extra hides are not stored.
		storyVisibilityLock += (visible == false ? -1 : 1);
		storyVisibilityLock = Mathf.Max(storyVisibilityLock, 0);

		if(storyVisibilityLock > 0)
		{
			StoryButtonController.SetVisible(true);
		}
		else
		{
			StoryButtonController.SetVisible(false);
		}
	}
}
