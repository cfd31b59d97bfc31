/*
 * Plays the end-of-battle victory sequence for the local player's character. It loads the
 * character's victory voice and victory model and places the model at the scene's victory spawn
 * point. Then it runs the camera animation, the voice and the victory cut-in side by side.
 * IsInAnimation blocks overlapping runs and is cleared on every exit path. Once the model is
 * shown, the sequence lasts at least MinTime seconds of real time.
 */
using System.Collections;
using UnityEngine;

public class BattleVictoryAnimationController : MonoBehaviour
{
	const float DelayBeforeVoice=2.5f;
	const float DelayBeforeCutIn=4f;
	const float MinTime=6f;

	public bool IsInAnimation {
		get;
		private set;
	}

	public void OnTap_LaunchVictoryAnimation()
	{
		LaunchVictoryAnimation ();
	}

	[ContextMenu("Launch Anim")]
	public Coroutine LaunchVictoryAnimation()
	{
		if (!IsInAnimation) {
			return StartCoroutine (VictoryAnimation_IE());
		}
		return null;
	}

	IEnumerator VictoryAnimation_IE()
	{
		IsInAnimation = true;

		SpawnPoint_Victory victoryPoint = FindObjectOfType<SpawnPoint_Victory>();
		
		// Real time ignores Time.timeScale. It is read before any asset load, so loading time
		// counts toward MinTime.
		var startTime=Time.realtimeSinceStartup;

		if (victoryPoint == null) {
			IsInAnimation = false;
			yield break;
		}

		int modelID = 0;
		int voiceID = 0;
		
		{
			AEntityContainer myEntity = SimpleSingleton<PlayerManager>.GetInstance.MyPlayer;
			
			modelID = myEntity.Entity.ModelCharacter.model_id;
			voiceID = myEntity.Entity.ModelCharacter.voice_id;
		}
		AudioClip victoryVoice = null;
		if (voiceID > 0) {
			string voicePath = EntityVoiceController.GetVoicePathForVoiceID(voiceID);
			// Appends the victory voice type as two digits; for example, a type value of 7 gives
			// the voice path followed by "07".
			string assetPath = string.Format("{0}{1:00}", voicePath, (int)Constants.BattleVoiceType.Victory);
            AssetBundleLoadAssetOperation<AudioClip> op = AssetLoader.LoadAssetAsync<AudioClip>(assetPath);
            yield return op;
            victoryVoice = op.GetAsset<AudioClip>();
		}


		if (modelID > 0) {
			// Model 12 gives "Models_Characters/12/12_battle/12_VictoryModel". A model ID or voice
			// ID of 0 or below skips that load.
			string path=string.Format("Models_Characters/{0}/{0}_battle/{0}_VictoryModel", modelID);

            AssetBundleLoadAssetOperation<GameObject> op = AssetLoader.LoadAssetAsync<GameObject>(path);
            yield return op;
            GameObject victoryObjPrefab = op.GetAsset<GameObject>();
			GameObject victoryObj=null;
			if(victoryObjPrefab!=null){
				victoryObj=Instantiate (victoryObjPrefab);
			}else{
				Debug.LogError("No victory model at : "+path);
			}
			
			if (victoryObj != null) {
				
				if (BattleUIController.HasInstance ()) {
					BattleUIController.GetInstance.SetUIVisible (false);
				}

                SoundManager.PlayJingle(Constants.JingleType.Win);

                victoryObj.transform.position = victoryPoint.LocalTransform.position;
				victoryObj.transform.forward = victoryPoint.LocalTransform.forward;
				
				CameraAnimation animClip=null;
				ModelCameraInfos cameraInfos = victoryObj.GetComponent<ModelCameraInfos> ();
				if (cameraInfos != null) {
					animClip = cameraInfos.VictoryClip;
				}
				// Waits one frame after instantiating before it resets the animator and starts the
				// camera.
				yield return null;
				victoryObj.GetComponent<ModelInfos>().Animator.SetTrigger("Reset");
				var cameraCoroutine = BattleCameraController.GetInstance.PlayAnimation(CameraBehaviour_Animation.AnimationTypes.Victory, animClip, victoryPoint.LocalTransform);
				
				var voiceRoutine = StartCoroutine(PlayVoice_IE(victoryVoice));

				// The cut-in is not awaited. It fires DelayBeforeCutIn seconds in, independent of
				// the camera and the voice.
				StartCoroutine(PlayCutIn_IE());
                
                yield return cameraCoroutine;
                yield return voiceRoutine;

                // Pads the run out to MinTime; if the camera and voice end 5.2 s after startTime,
                // this waits about 0.8 s more.
                while (Time.realtimeSinceStartup - startTime < MinTime)
                {
                    yield return null;
                }
            }
        }

		IsInAnimation = false;
	}

    IEnumerator PlayVoice_IE(AudioClip victoryVoice)
    {
		if (victoryVoice != null) {
			// The voice starts DelayBeforeVoice seconds in. The coroutine ends when the audio
			// source stops playing, or at once if no source comes back.
			yield return new WaitForSeconds(DelayBeforeVoice);
			
			var audioSource=SoundManager.PlayVoice(victoryVoice);
			if(audioSource!=null){
				while(audioSource.isPlaying){
					yield return null;
				}
			}
		}
    }

	IEnumerator PlayCutIn_IE(){
		if (BattleCutInManager.HasInstance ()) {
			yield return new WaitForSeconds(DelayBeforeCutIn);
			BattleCutInManager.GetInstance.PlayCutIn(BattleCutInManager.BattleCutIns.Victory);
		}
	}
}
