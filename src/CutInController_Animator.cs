/*
 * Base for cut-ins that show a GameObject, run a subclass animation coroutine, then hide the
 * object again. An object must be active to run a coroutine, so it is activated first. IsPlaying
 * turns a second launch during playback into a call to OnPlayWhilePlaying.
 */
using UnityEngine;
using System.Collections;

public abstract class ACutInController : MonoBehaviour
{
	public bool AutoDeactivate=true;

    public bool IsPlaying {
        get;
        protected set;
    }

	protected virtual void Awake(){
		// LaunchAnimation sets IsPlaying before activating the object, so an Awake triggered by
		// that activation leaves the object shown.
		if (!IsPlaying) {
			gameObject.SetActive(false);
		}
	}
	
	public virtual Coroutine LaunchAnimation(){
		if (!IsPlaying) {
			IsPlaying = true;
			gameObject.SetActive (true);
			return StartCoroutine (PlayAnim_IE ());
		} else {
			OnPlayWhilePlaying();
			return null;
		}
	}

	IEnumerator PlayAnim_IE(){
		IsPlaying = true;
		
		yield return OnPlayAnim_IE();

		IsPlaying = false;

		if (AutoDeactivate) {
			gameObject.SetActive (false);
		}
	}

	protected virtual void OnPlayWhilePlaying()
	{
		return;
	}

	protected abstract IEnumerator OnPlayAnim_IE();
}

public class CutInController_Animator : ACutInController {
	
	public Animator Animator;
	
	protected override void Awake ()
	{
        if ((Animator != null) && (!IsPlaying))
            Animator.Stop();

		base.Awake ();
	}

	protected override IEnumerator OnPlayAnim_IE ()
	{
		if (Animator != null) {
			// normalizedTime reaches 1 once the current state has played through; with no Animator
			// the animation ends at once.
			while (Animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f) {
				yield return null;
			}
		}
	}

}

public class CutInController_Intro : CutInController_Animator
{
	public GameObject ObjectiveContainer;
	public UnityEngine.UI.Text ObjectiveText;

	public override Coroutine LaunchAnimation ()
	{
		if (WebModelData.GetInstance.CurrentQuestModel != null && 
		    WebModelData.GetInstance.CurrentQuestModel.SelectedQuest != null) {
			// Shows the selected quest's mission name; with no current quest or no selection, the
			// objective panel is hidden.
			ObjectiveText.text = WebModelData.GetInstance.CurrentQuestModel.SelectedQuest.QuestMission.name;
			ObjectiveContainer.SetActiveSafe(true);
		} else {
			ObjectiveContainer.SetActiveSafe(false);
		}
		
		return base.LaunchAnimation();
	}
}
