/*
 * Controls Unity's global Time.timeScale, either setting it at once or easing it toward a target
 * over unscaled time, and resets it to 1 on each non-additive scene load and on destruction.
 * Update runs only while an ease is under way: SetTimeScale enables the component and
 * UpdateScaleLerp disables it on arrival. The class also exposes the frame deltas and a
 * delayed-callback helper.
 */
using UnityEngine;
using System.Collections;

//========================================
//
//  ゲーム内の時間の流れを操作する
//
//========================================
public class TimeManager : MonoSingleton<TimeManager>
{
	public const float DefaultLerpTime = 0.2f;

	/// <summary>
	/// ゲーム内の経過時間を取得
	/// </summary>
	/// <value>The delta time.</value>
	public static float DeltaTime
	{
		get {
			return Time.deltaTime;
		}
	}
	/// <summary>
	/// ゲーム内の経過時間（TimeScaleを無視）を取得
	/// </summary>
	/// <value>The delta time.</value>
	public static float UnscaledDeltaTime
	{
		get {
			return Time.unscaledDeltaTime;
		}
	}
	private float startScale;
	public float TargetTimeScale { get; private set; }
	private float timer = 0;
	private float lerpTime;

	public static float DefaultScale = 1f;

	protected override void Awake()
	{
		base.Awake();

		this.TargetTimeScale = 1f;
		this.OnEnable();
		// Disabled at start so Update does no work until an ease is requested.
		this.enabled = false;
	}
	private void OnEnable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += this.SceneManager_sceneLoaded;
	}
	private void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= this.SceneManager_sceneLoaded;
	}

	private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if(mode == UnityEngine.SceneManagement.LoadSceneMode.Additive)
			return;
		
		this.SetTimeScale(1f, 0f);
	}
    protected override void OnDestroy()
	{
		base.OnDestroy();
		this.OnDisable();
		this.SetTimeScale(1f,0f);
	}
	/// <summary>
	/// ゲーム内の時間の流れを操作する.
	/// </summary>
	/// <param name="timeScale">Time scale.</param>
	public void SetTimeScale(float timeScale)
	{
		this.SetTimeScale(timeScale, 0f);
	}
	public void SetTimeScale(float timeScale, float lerpTimer)
	{
		// Durations at or below float.Epsilon, negatives included, apply at once.
		if(lerpTimer <= float.Epsilon) {
			this.TargetTimeScale = timeScale;
			Time.timeScale = timeScale;
		} else {
			this.TargetTimeScale = timeScale;
			this.startScale = Time.timeScale;
			this.timer = 0;
			this.lerpTime = lerpTimer;
			this.enabled = true;
		}
	}
	private void UpdateScaleLerp()
	{
		timer += Time.unscaledDeltaTime;
		if(lerpTime > 0f) {
			// Going from 1 to 0.2 over 0.5 s gives 0.6 after 0.25 unscaled seconds; unscaled time
			// keeps the ease moving even at scale 0.
			Time.timeScale = Mathf.Lerp(startScale, TargetTimeScale, timer/lerpTime);
		}

		if(timer >= lerpTime) {
			Time.timeScale = TargetTimeScale;
			this.enabled = false;
		}
	}
	/// <summary>
	/// ディレイをかけて何かの処理をする.
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="delay">Delay.</param>
	public Coroutine DoTimedAction(float delay, System.Action action)
	{
		return this.StartCoroutine(this.DelayedAction_IE(delay, action));
	}
	private IEnumerator DelayedAction_IE(float delay, System.Action action)
	{
		// WaitForSeconds counts scaled time, so the delay stretches under a slow time scale and
		// does not finish while the scale is 0; a null action is skipped.
		yield return new WaitForSeconds(delay);
		if(action != null) {
			action();
		}
    }

    private void Update()
    {
        this.UpdateScaleLerp();
    }
}
