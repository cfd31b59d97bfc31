/*
 * Fills a chapter list entry: rewinds its scale tween, shows the new marker when the chapter is
 * new, loads the banner image, and sets the name and description text.
 */
using UnityEngine;
using Models;
using UnityEngine.UI;

public class UIChapterEntry : UIEntry<MasterData_Chapter>
{
	public UITweener ScaleTweener;
	public GameObject NewIconObject;
	public RawImage ChapterImage;
	public Text ChapterName;
	public Text ChapterDescription;

	public override void OnInitialize(MasterData_Chapter model)
	{
		ScaleTweener.ResetToBeginning();
		NewIconObject.SetActive(model.IsNew());
		AssetLoader.LoadToRawImage(ChapterImage, model.Banner);
		ChapterName.text = model.chapter_name;
		ChapterDescription.text = model.description;
	}
}
