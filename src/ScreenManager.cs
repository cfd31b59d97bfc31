/*
 * Runs full-screen fade transitions through one Animator, using a lock count so that nested
 * requests share a single fade. LaunchTransition adjusts the count and starts PrepareFade_IE only
 * on the first fade-in or when the count falls to zero, cancelling any fade still running. The
 * coroutine sets the animator's bool parameter, waits for the target state to finish, then records
 * the result in IsFaded.
 */
using System.Collections;
using UnityEngine;

public class ScreenManager : MonoSingleton<ScreenManager>
{
    public bool IsInTransition { get; private set; }
    public bool IsFaded { get; private set; }
    public int LockCount { get; private set; }

    public Animator ScreenAnimator;

    const string Param_Open = "FadeIn";
    const string State_FadeIn = "FadeIn";
    const string State_FadeOut = "FadeOut";

    int ParamHash_Open = 0;

    /// <summary>
    /// フェードの開始
    /// </summary>
    public Coroutine LaunchTransition(bool fadeIn)
    {
        if (fadeIn)
        {
            LockCount += 1;
        }
        else
        {
            LockCount = Mathf.Max(LockCount - 1, 0);
        }

        // Example: two fade-ins raise the count to 1 and then 2, but only the first starts a fade.
        // Two fade-outs lower it to 1 and then 0, and only the second starts one. A fade-out at
        // count 0 stays at 0 and still runs.
        if (((fadeIn == true) && (LockCount == 1)) ||
            (LockCount == 0))
        {
            CancelActions();

            return StartCoroutine(PrepareFade_IE(fadeIn));
        }

        return null;
    }

    protected override void Awake()
    {
        base.Awake();

        ParamHash_Open = Animator.StringToHash(Param_Open);
    }

    void Start()
    {
        ScreenAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// 現在の動作をキャンセルし、フェードアウトした状態にする
    /// </summary>
    public void CancelActions()
    {
        if (IsInTransition)
        {
            // This stops every coroutine on this component, including the PrepareFade_IE that set
            // IsInTransition.
            StopAllCoroutines();
            IsInTransition = false;

            if (ScreenAnimator != null)
            {
                ScreenAnimator.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator PrepareFade_IE(bool fadeIn)
    {
        IsInTransition = true;

        string destState = (fadeIn == true) ? State_FadeIn : State_FadeOut;

        if ((destState == State_FadeOut) &&
            (ASingleton<EventManager>.HasInstance() == true))
        {
            // FadeOutは、ロックを監視
            while (MonoSingleton<EventManager>.GetInstance.FadeLock == true)
            {
                yield return null;
            }
        }

        ScreenAnimator.gameObject.SetActive(true);
        ScreenAnimator.SetBool(ParamHash_Open, fadeIn);

        // The coroutine waits for the target state first, so the normalizedTime check below
        // measures that state and not the one being left.
        while (ScreenAnimator.GetCurrentAnimatorStateInfo(0).IsName(destState) != true)
        {
            yield return null;
        }

        while (ScreenAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        if (fadeIn == false)
        {
            ScreenAnimator.gameObject.SetActive(false);
        }

        IsFaded = fadeIn;

        IsInTransition = false;
    }
}
