/*
 * Runs a gacha reveal sequence on a Unity object. A subclass supplies the prefab paths, the
 * animation state names and the detail-dialog hooks, and PlayAnimation runs one coroutine through
 * them. PlayAnim_IE locks input and awaits the subclass's Init_IE. It then loads and caches both
 * animator prefabs through LoadGacha_IE, plays START and optionally a pattern cut-in. For each
 * object it plays a rarity cut-in and waits for that object's details dialog to close. The
 * animatorForPaths cache survives between plays, and DrawLots is a weighted random pick that
 * subclasses use when choosing a pattern.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public abstract class AGachaAnimation : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Animator state names on the pattern animator: START opens the sequence, and BG is replayed
	/// behind each rarity cut-in.
	/// </summary>
	const string START = "START";
	const string BG    = "BG";

	#endregion

	#region Public fields

	/// <summary>
	/// Parent for instantiated gacha prefabs; each one is attached with SetParent(Holder, false)
	/// and stretched to fill it.
	/// </summary>
	public Transform Holder;

	#endregion

	#region Protected properties

	protected abstract string GachaObjectPath { get; }
	protected abstract string MiddleGachaObjectPath { get; }

	#endregion

	#region Protected methods

	/// <summary>
	/// PlayAnim_IE calls the pattern name hook once, after START and only when the pattern stage is
	/// on. It calls the other four hooks once per object index, from 0 to objectCount - 1.
	/// </summary>
	protected abstract string GetPatternAnimationName ();
	protected abstract string GetRarityAnimationName (int objectIndex);
	protected abstract void OpenDetailsOfObjectIndex (int objectIndex);
	protected abstract bool IsDetailsLoading ();
	protected abstract bool IsDetailsOpen ();

	#endregion

	#region Public properties

	/// <summary>
	/// True for the whole run of PlayAnim_IE, which makes PlayAnimation refuse a second run.
	/// StartedAnimation turns true only once both prefabs are loaded and playback is about to
	/// begin.
	/// </summary>
	public bool IsPlaying { get; private set; }
	public bool StartedAnimation { get; private set; }

	#endregion

	#region Private variables

	/// <summary>
	/// Loaded animators by prefab path, reused across plays. An entry whose Animator has been
	/// destroyed compares equal to null, so it is loaded again and overwritten.
	/// </summary>
	Dictionary<string, Animator> animatorForPaths = new Dictionary<string, Animator>();

	#endregion

	#region MonoBehaviour functions

	void Start ()
	{
	}

	void OnDestroy ()
	{
	}

	#endregion

	#region Public functions

	/// <summary>
	/// Returns null and does nothing while a run is in progress. Otherwise it activates this object
	/// so the coroutine can run, and returns the coroutine so callers can yield on it.
	/// </summary>
	protected Coroutine PlayAnimation (int objectCount, bool hasPatternAnim)
	{
		if (!IsPlaying) {
			gameObject.SetActive (true);
			return StartCoroutine (PlayAnim_IE (objectCount, hasPatternAnim));
		}

		return null;
	}

	#endregion

	#region Private functions

	/// <summary>
	/// Instantiates the prefab at path inactive under Holder and records its Animator. Nothing
	/// happens for a null or empty path or when a live animator is already cached.
	/// </summary>
	IEnumerator LoadGacha_IE(string path)
	{
		if (!string.IsNullOrEmpty (path)) {
			Animator animator = null;

			bool success = animatorForPaths.TryGetValue (path, out animator);
			// If success is false the key is new, so Add is used. If success is true but the
			// animator is null, the key already exists, and Add would throw on it, so the entry is
			// overwritten instead.
			if (!success || animator == null) {
                DialogManager.OpenDialog_LoadingIcon();
				var operation = AssetLoader.LoadAssetAsync<GameObject> (path);
				yield return operation;

				var gachaObjPrefab = operation.GetAsset<GameObject> ();

				var gachaObj = Instantiate (gachaObjPrefab);
				gachaObj.transform.SetParent (Holder, false);
				gachaObj.GetComponent<RectTransform> ().Stretch ();
				gachaObj.gameObject.SetActive (false);

				var createdAnimator = gachaObj.GetComponent<Animator> ();
				if (!success) {
					animatorForPaths.Add (path, createdAnimator);
				} else {
					animatorForPaths [path] = createdAnimator;
				}

                DialogManager.CloseDialog_LoadingIcon();
			}
		}
    }

	/// <summary>
	/// First waits until the animator enters stateName, then until that state reaches
	/// normalizedTime 1 or gives way to another state. When allowSkip is set, a left click during
	/// either wait jumps the state to its end with Play(stateName, 0, 1), followed by one frame so
	/// the final pose is applied.
	/// </summary>
	IEnumerator WaitForAnimEnd (Animator animator, string stateName, bool allowSkip)
	{
		var skipped = false;

		while (true) {
			AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo (0);

			if (currentState.IsName (stateName)) {
				break;
			}
			else if (allowSkip && Input.GetMouseButtonDown (0)) {
				skipped = true;
				break;
			}

			yield return null;
		}

		if (!skipped) {
			while (true) {
				AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo (0);

				if (currentState.IsName (stateName)) {
					if (animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1) {
						break;
					}
				}
				else {
					break;
				}

				if (allowSkip && Input.GetMouseButtonDown (0)) {
					skipped = true;
					break;
				}

				yield return null;
			}
		}

		if (skipped) {
			animator.Play (stateName, 0, 1);
			yield return null;
		}
	}

	protected virtual IEnumerator Init_IE ()
	{
		yield break;
	}

	/// <summary>
	/// Input stays locked for the whole run except while a details dialog is open. The final Unlock
	/// pairs with the first Lock.
	/// </summary>
	IEnumerator PlayAnim_IE(int objectCount, bool hasPatternAnim)
	{
		IsPlaying = true;
		StartedAnimation = false;
		MonoSingleton<InputLocker>.GetInstance.Lock ();

		yield return Init_IE ();

		Animator gachaAnimator = null;
		var successForGacha = animatorForPaths.TryGetValue (GachaObjectPath, out gachaAnimator);
		// After LoadGacha_IE finishes, the cache is read again to pick up the animator it stored.
		if (!successForGacha || gachaAnimator == null) {
			yield return StartCoroutine (LoadGacha_IE (GachaObjectPath));
			successForGacha = animatorForPaths.TryGetValue (GachaObjectPath, out gachaAnimator);
		}

		Animator middleAnimator = null;
		var successForMiddleGacha = animatorForPaths.TryGetValue (MiddleGachaObjectPath, out middleAnimator);
		if (!successForMiddleGacha || middleAnimator == null) {
			yield return StartCoroutine (LoadGacha_IE (MiddleGachaObjectPath));
			successForMiddleGacha = animatorForPaths.TryGetValue (MiddleGachaObjectPath, out middleAnimator);
		}

		StartedAnimation = true;

		//Patterns
		if (gachaAnimator != null) {
			gachaAnimator.gameObject.SetActive (true);
			gachaAnimator.Play (START);

			// When a pattern follows, a tap cannot skip START, because the tap that follows it is
			// what starts the pattern.
			var allowStartSkip = !hasPatternAnim;
			yield return StartCoroutine (WaitForAnimEnd (gachaAnimator, START, allowStartSkip));

			//パターンのアニメーション付いている場合はタップしないとアニメーションしないようにする
			if (hasPatternAnim) {
				while (!Input.GetMouseButtonUp (0)) {
					yield return null;
				}

				var patternAnimName = GetPatternAnimationName ();
				// Playing from time 0 restarts the pattern even if the same state ran on an
				// earlier play.
				gachaAnimator.Play (patternAnimName, 0, 0);
				yield return StartCoroutine (WaitForAnimEnd (gachaAnimator, patternAnimName, true));
			}
		}

		//Rarities
		if (middleAnimator != null) {
			for (int i = 0; i < objectCount; i++) {
				//背景
				if (gachaAnimator != null) {
					gachaAnimator.gameObject.SetActive (true);
					gachaAnimator.Play (BG);
				}
				var rarityAnimName = GetRarityAnimationName (i);

				middleAnimator.gameObject.SetActive (true);
				middleAnimator.Play (rarityAnimName, 0, 0);
				yield return null;

				yield return StartCoroutine (WaitForAnimEnd (middleAnimator, rarityAnimName, true));

				OpenDetailsOfObjectIndex (i);
				// Animators are hidden only after the details dialog finishes loading.
				while (IsDetailsLoading ()) {
					yield return null;
				}

				if (gachaAnimator != null) {
					gachaAnimator.gameObject.SetActive (false);
				}

				middleAnimator.gameObject.SetActive (false);
				// Input is unlocked so the user can use and close the details dialog, then locked
				// again before the next object.
				MonoSingleton<InputLocker>.GetInstance.Unlock ();

				while (IsDetailsOpen()) {
					yield return null;
				}

				MonoSingleton<InputLocker>.GetInstance.Lock ();
			}

			// This also hides the middle animator when objectCount is 0 and the loop never runs.
			middleAnimator.gameObject.SetActive (false);
		}

		MonoSingleton<InputLocker>.GetInstance.Unlock ();

		IsPlaying = false;
		StartedAnimation = false;
	}

	//演出パターンを抽選
	protected int DrawLots (Models.MasterData_GachaEffect findData)
	{
		//レアリティの在庫数をコピー
		var rates = new Dictionary<int, int> (findData.RateDict);

		//レアリティのIDと在庫数を配列化
		var items = new int[rates.Keys.Count];
		// stockCounts is only used to total the weights; each key's own weight is read back
		// through rates.
		rates.Keys.CopyTo (items, 0);
		var stockCounts = new List<int>(rates.Values);

		//戻り値の初期化
		int result = 0;

		//レアリティをシャッフルして抽選を開始
		var orderRandomArray = items.OrderBy (i => System.Guid.NewGuid ()).ToArray ();
		// 1 ～ 在庫数合計 の範囲から乱数を取得
		var randomValue = UnityEngine.Random.Range (0, stockCounts.Sum ()) + 1;
		// Weighted draw over the shuffled keys, with randomValue in 1..total. Example: weights
		// {1:5, 2:3}, order [2,1], total 8, randomValue 6. Key 2 fails because 3 < 6, and
		// randomValue drops to 3. Key 1 then wins because 5 >= 3.
		for (int i = 0; i < orderRandomArray.Length; i++) {
			//残りの抽選数値が該当レアリティの在庫数以下だった場合、抽選終了
			if (rates [orderRandomArray [i]] >= randomValue) {
				result = orderRandomArray [i];

				break;
			}

			//残りの抽選数値から該当レアリティの在庫数を引く
			randomValue -= rates [orderRandomArray [i]];
		}

		// Returns 0 when there are no keys or every weight is zero, since no key passes the check.
		return result;
	}

	#endregion
}
