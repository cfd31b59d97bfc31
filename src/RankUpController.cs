using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller for the Fake NGUI Panel. Can be reused for other UI if wished
/// </summary>
public class RankUpController : MonoBehaviour
{
	/// <summary>The element to appear for rank up</summary>
	public UITweener VisibilityTweener;

	/// <summary>The color to use for the final after rank up value - default valuefor before</summary>
	public Color _up_param_color;
	
	/// <summary>The text element for the before level rank</summary>
	public Text Level_Before;
	
	/// <summary>The text element for the now level rank</summary>
	public Text Level_Now;

	/// <summary>The Text element showing the number of cards the player can keep before rank up</summary>
	public Text Deck_Before;

	/// <summary>The Text element showing the number of cards the player can keep after rank up</summary>
	public Text Deck_Now;
	
	/// <summary>The Text element for the players maximum stamina before ranking up</summary>
	public Text Stamina_Before;

	/// <summary>The Text element for the players maximum stamina after ranking up</summary>
	public Text Stamina_Now;
	
	/// <summary>The Text element for the maximum number of friends allowed before ranking Up</summary>
	public Text Friend_Before;

	/// <summary>The Text element for the maximum number of friends allowed after ranking Up</summary>
	public Text Friend_Now;
	/// <summary>Has the OK button been pressed?</summary>
	bool pressedOK=false;

	/// <summary>
	/// Guards against a second rank-up starting while one is already shown. It is also checked in
	/// Awake so that a panel activated by DoRankUp does not hide itself.
	/// </summary>
	bool IsDisplayingRankUp=false;
	
	/// <summary>
	/// Hides the visual element if it should have been hidden otherwise
	/// </summary>
	void Awake() {
		if (!IsDisplayingRankUp) {
			VisibilityTweener.ResetToBeginning();
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Does the animation for Rank Up
	/// </summary>
	/// <returns>The rank up.</returns>
	public Coroutine DoRankUp(int oldLevel, int newLevel)
	{
		// Player Rank Voice Play
        int charaID = WebModelData.GetInstance.UserInfos.CurrentDeck.DeckCharacters[0].MainCard.voice_id;
		BattleVoicePlay(charaID, (int)Constants.BattleVoiceType.WakeRank);

		SoundManager.StopAllSE();
        SoundManager.PlayJingle(Constants.JingleType.RankUp);

		// A call made while the panel is already showing still plays the voice and jingle but
		// returns null, so callers must handle a null Coroutine.
		if (!IsDisplayingRankUp) {
			IsDisplayingRankUp = true;
			VisibilityTweener.PlayForward ();
			// The tween is reset after PlayForward so that it restarts from its first frame when
			// the object becomes active.
			VisibilityTweener.ResetToBeginning ();
			gameObject.SetActive (true);
			// The tutorial dialog runs alongside the rank-up animation and is not awaited by it.
			if (!TutorialManager.GetInstance.IsFinished) {
				StartCoroutine (TutorialRankUp_IE ());
			}
			return StartCoroutine (RankUp_IE (oldLevel, newLevel));
		}
		return null;	
	}

	IEnumerator TutorialRankUp_IE(){
		TutorialUIController.GetInstance.Activate ();
		yield return TutorialUIController.GetInstance.DoExplanation (TutorialDialogs);
		TutorialUIController.GetInstance.Deactivate ();
		yield break;
	}

	static readonly List<TutorialDialog> TutorialDialogs=new List<TutorialDialog>{
		new TutorialDialog{
			FrameAnchor = TutorialDialog.FrameAnchors.Top,
			ContentKey  =  "tutorial_rankup_001",
		},
	};
	
	/// <summary>
	/// Performs the Actual Animation
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="oldLevel">Old level.</param>
	/// <param name="newLevel">New level.</param>
	IEnumerator RankUp_IE(int oldLevel, int newLevel) {
		var oldLevelData = WebModelData.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(oldLevel);
        var newLevelData = WebModelData.GetInstance.MasterData.UserLevels.GetUserLevelForLevel(newLevel);

        if (oldLevelData != null && newLevelData != null) {
            Level_Before.text = oldLevelData.level.ToString();
            Level_Now.text = newLevelData.level.ToString();

            Deck_Before.text = oldLevelData.max_deck_num.ToString();
            Deck_Now.text = newLevelData.max_deck_num.ToString();

            Stamina_Before.text = oldLevelData.max_stamina.ToString();
            Stamina_Now.text = newLevelData.max_stamina.ToString();

            Friend_Before.text = oldLevelData.max_friend_num.ToString();
            Friend_Now.text = newLevelData.max_friend_num.ToString();

			// Each "now" value takes the highlight color only when it went up. An equal or lower
			// value takes the color of the "before" values.
			var default_color = Level_Before.color;
			
			Level_Now.color = (oldLevelData.level >= newLevelData.level) ? default_color : _up_param_color;
			Deck_Now.color = (oldLevelData.max_deck_num >= newLevelData.max_deck_num) ? default_color : _up_param_color;
			Stamina_Now.color = (oldLevelData.max_stamina >= newLevelData.max_stamina) ? default_color : _up_param_color;
			Friend_Now.color = (oldLevelData.max_friend_num >= newLevelData.max_friend_num) ? default_color : _up_param_color;
            

			VisibilityTweener.PlayForward ();

			// The flag is cleared here so that a tap left over from an earlier rank-up does not
			// close this one.
			pressedOK = false;
			while (!pressedOK) {
				yield return null;
			}

            VisibilityTweener.PlayReverse();
            yield return new WaitForSeconds(VisibilityTweener.duration);
        }

		IsDisplayingRankUp = false;
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Action to mark that the OK button has been pressed
	/// </summary>
	public void OnTap_OK() {
		pressedOK = true;
	}

	public void BattleVoicePlay(int charaID, int voicetype)
	{
		string voiceSheetName = string.Format("{0}{1}", "VOICE/CHARACTER_", charaID);
		// The voice type is padded to two digits. For example, character 12 with type 3 gives cue
		// "b_1203".
		string cueName = string.Format("b_{0}{1:00}", charaID, voicetype);
		if (string.IsNullOrEmpty(cueName))
		{
			return;
		}
		SoundManager.PlayVoice(voiceSheetName, cueName);
	}
}
