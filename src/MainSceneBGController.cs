/*
 * Drives the main scene's backdrop layers: an area background, a chapter banner, a quest header
 * and a home background, each shown or hidden by playing its tweener forward or in reverse. Area
 * and home background swaps run as coroutines that fade the old image out, load a texture from an
 * asset bundle and fade back in. Each swap first stops every coroutine on this object, so only the
 * latest request finishes. A small ring of scene background images, the shared header and the
 * fudda object are lent to other parents and returned by the Back methods, which do nothing while
 * SceneUIPartsLock is true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainSceneBGController : SimpleSingleton<MainSceneBGController> {
	/// <summary>
	/// Always true, so each swap fades out first; a fade-out ends at once when its image is
	/// already hidden.
	/// </summary>
	public bool IsBGVisible { get; private set; } = true;

	public RawImage QuestBG;
	public UITweener QuestBGTweener;

	public RawImage ChapterHeader;
	public UITweener ChapterHeaderTweener;

	public UIQuestEntry QuestEntry;
	public UITweener QuestHeaderTweener;

	public Texture DefaluteHomeBG;
	public RawImage HomeBG;
	public UITweener HomeBGTweener;

	private int currentBG = 0;
	private int currentChapterBanner = 0;
	private int questHeaderLock = 0;

	public enum eSceneBGID : int
	{
		gadget_bg = 0,
		gasha_bg = 1,
		lesson_bg = 2,
		common_bg_01 = 3,
		Num
	}

	public Transform SceneBGParents;
	public RawImage[] SceneBG;
	public Texture[] _bg_tex;
	private int NowUseBGNumber = 0;
	private int PrevUseBGNumber = 0;

	public Transform SceneUIParents;
	public MainSceneUIHeader SceneUIHeader;
	public GameObject SceneUIFudda;

	public bool SceneUIPartsLock { get; set; }

	/// <summary>
	/// Each tweener is put back at its starting point before anything plays it.
	/// </summary>
	protected override void Awake () {
		base.Awake();
		QuestBGTweener.ResetToBeginning();
		ChapterHeaderTweener.ResetToBeginning();
		QuestHeaderTweener.ResetToBeginning();
		HomeBGTweener.ResetToBeginning();
		// Load_IE runs on the downloader instance rather than on this object, so the
		// StopAllCoroutines calls made by background swaps cannot cut the bundle loads short and
		// leave the loading lock held.
		SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(this.Load_IE());
	}

	private IEnumerator Load_IE() {
		// The world loading lock is held across both bundle loads, which run one after the other,
		// and is released only when the second finishes.
		MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);
		AssetBundleLoadBundleOperation op = AssetLoader.LoadBundleAsync("Textures/ChapterBanners");
		yield return op;
		{
			AssetBundleLoadBundleOperation op2 = AssetLoader.LoadBundleAsync("Textures/AreaBG");
            yield return op2;
        }
		MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
	}

	public void SetBG(Models.MasterData_Area area) {
		// A request for the bg_id already shown is ignored, and an id of zero or below hides the
		// background instead of loading one.
		if(area.bg_id != currentBG) {
			if(area.bg_id <= 0) {
				ClearBG();
			} else {
				// Stops any earlier swap still fading or loading, so only this id is applied.
				StopAllCoroutines();
				StartCoroutine(SetBG_IE(area.bg_id));
			}
		}
	}

	public void ClearBG() {
		// Stopping coroutines here keeps a pending load from fading the image back in after the
		// clear; resetting currentBG to 0 makes the next positive id load again.
		StopAllCoroutines();
		QuestBGTweener.PlayReverse();
		currentBG = 0;
	}

	private IEnumerator SetBG_IE(int bg_id) {
		if (IsBGVisible) {
			QuestBGTweener.PlayReverse();
			// Waits until the reverse tween reaches 0, so the texture is replaced only once the
			// old image is fully faded out.
			while (QuestBGTweener.tweenFactor > 0.0f) {
				yield return null;
			}
		}

		// For example, bg_id 5 gives "Textures/AreaBG/ag5".
		string BGPath = string.Format("Textures/AreaBG/ag{0}", bg_id);
		AssetBundleLoadAssetOperation<Texture> operation = AssetLoader.LoadAssetAsync<Texture>(BGPath);
		yield return operation;

		Texture textureBG = operation.GetAsset<Texture>();
		if(textureBG != null) {
			// currentBG is updated only on a successful load; a missing texture clears the
			// background, so a later request for the same id tries again.
			currentBG = bg_id;
			QuestBG.texture = textureBG;
			// The tweener's object is activated before playing forward so the fade-in can run.
			QuestBGTweener.gameObject.SetActive(true);
			QuestBGTweener.PlayForward();
		} else {
			ClearBG();
		}
	}

	public void SetChapterHeader(Models.MasterData_Chapter chapter) {
		if(chapter == null || chapter.banner_id <= 0) {
			ClearChapterHeader();
		} else {
			// The banner is reloaded only when its id changes, while the fade-in is played on
			// every call.
			if(chapter.banner_id != currentChapterBanner) {
				currentChapterBanner = chapter.banner_id;
				ChapterHeader.LoadToRawImage(chapter.Banner);
			}
			ChapterHeaderTweener.PlayForward();
		}
	}

	public void ClearChapterHeader() {
		ChapterHeaderTweener.PlayReverse();
	}

	public void SetQuestHeader(Models.MasterData_Quest questModel) {
		// questHeaderLock counts Set calls not yet matched by a Clear; the header fades out only
		// when the count drops back to zero, and extra Clear calls are clamped at zero.
		questHeaderLock++;
		QuestEntry.Initialize(questModel);
		QuestHeaderTweener.PlayForward();
	}

	public void ClearQuestHeader() {
		questHeaderLock--;
		if(questHeaderLock <= 0) {
			questHeaderLock = 0;
			QuestHeaderTweener.PlayReverse();
		}
	}

	public void SetHomeBGVisible(bool visible) {
		if (visible) {
			HomeBGTweener.PlayForward();
		} else {
			HomeBGTweener.PlayReverse();
		}
	}

	public void SetEventBG(int type) {
		StopAllCoroutines();
		StartCoroutine(SetEventBG_IE(type));
	}

	private IEnumerator SetEventBG_IE(int type) {
        if (IsBGVisible) {
			HomeBGTweener.PlayReverse();
			while (HomeBGTweener.tweenFactor > 0.0f) {
                yield return null;
            }
        }

		// "{0:00}" pads to two digits, so type 3 gives "Textures/EventBG/eg03"; if no texture is
		// found, DefaluteHomeBG is shown instead, so the home background always fades back in.
		string BGPath = string.Format("Textures/EventBG/eg{0:00}", type);
		AssetBundleLoadAssetOperation<Texture> operation = AssetLoader.LoadAssetAsync<Texture>(BGPath);
		yield return operation;

		Texture textureBG = operation.GetAsset<Texture>();
		if (textureBG != null) {
			HomeBG.texture = textureBG;
		} else {
			HomeBG.texture = DefaluteHomeBG;
		}

		HomeBGTweener.gameObject.SetActive(true);
		HomeBGTweener.PlayForward();
	}
	
	public void SetDefaultBG() {
		StopAllCoroutines();
		StartCoroutine(SetDefault_IE());
	}

	private IEnumerator SetDefault_IE() {
		if (IsBGVisible) {
			HomeBGTweener.PlayReverse();
			while (HomeBGTweener.tweenFactor > 0.0f) {
				yield return null;
			}
		}
		HomeBG.texture = DefaluteHomeBG;
		HomeBGTweener.gameObject.SetActive(true);
		HomeBGTweener.PlayForward();
	}

	public void SetSceneBG(eSceneBGID bg_id , Transform parents)
	{
		// SceneBG is used as a ring: each call fills the next slot and moves it under parents, and
		// PrevUseBGNumber remembers that slot for BackSceneBG. With two images, the first call
		// uses slot 0 and advances to 1, and the second uses slot 1 and wraps to 0.
		if (!ReferenceEquals(SceneBG, null))
		{
			SceneUIPartsLock = true;
			SceneBG[NowUseBGNumber].enabled = true;
			SceneBG[NowUseBGNumber].transform.SetParent(parents);
			SceneBG[NowUseBGNumber].transform.localScale = Vector3.one;
			SceneBG[NowUseBGNumber].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			// Ids beyond the texture array fall back to the common_bg_01 texture.
			if ((int)bg_id < _bg_tex.Length)
				SceneBG[NowUseBGNumber].texture = _bg_tex[(int)bg_id];
			else
				SceneBG[NowUseBGNumber].texture = _bg_tex[(int)eSceneBGID.common_bg_01];

			PrevUseBGNumber = NowUseBGNumber;

			NowUseBGNumber++;
			if (NowUseBGNumber >= SceneBG.Length)
				NowUseBGNumber = 0;
		}
	}

	public void BackSceneBG()
	{
		if (!ReferenceEquals(SceneBG, null))
		{
			// Only the slot lent most recently is hidden and returned to SceneBGParents.
			if (SceneUIPartsLock)
				return;

			SceneBG[PrevUseBGNumber].enabled = false;
			SceneBG[PrevUseBGNumber].transform.SetParent(SceneBGParents);
		}
	}

	public void SetHeaderParents(Transform parents , bool help_enabled = false , Sprite spr = null)
	{
		if (SceneUIHeader != null)
		{
			SceneUIPartsLock = true;
			SceneUIHeader.transform.SetParent(parents);
			// A null sprite hides the title image.
			SceneUIHeader.SetSceneTitleImg(spr);
			SceneUIHeader.SetHelpButtonEnabled(help_enabled);
			SceneUIHeader.transform.localScale = Vector3.one;
			SceneUIHeader.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}

	public void SetFuddaParents(Transform parents)
	{
		if (SceneUIFudda != null)
		{
			SceneUIPartsLock = true;
			SceneUIFudda.transform.SetParent(parents);
			SceneUIFudda.transform.localScale = Vector3.one;
			SceneUIFudda.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}

	public void BackSceneUIParts()
	{
		// Both parts stay under their borrowed parents while the lock is set.
		if (SceneUIPartsLock)
			return;

		if (SceneUIFudda != null)
			SceneUIFudda.transform.SetParent(SceneUIParents);

		if (SceneUIHeader != null)
			SceneUIHeader.transform.SetParent(SceneUIParents);
	}

	public void BackAllSceneParts()
	{
		// Each of the two returns is skipped separately while SceneUIPartsLock is true.
		BackSceneBG();
		BackSceneUIParts();
	}

	public void OnTap_Help()
	{
		DialogManager.OpenDialog_WebView(GameConfig.URLs.URL_DECK_HELP, Localization.Get("WebView_Title_Help"), false);
    }
}
