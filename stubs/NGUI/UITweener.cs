// Stand-in for NGUI (UITweener): a tween that moves tweenFactor between 0 and 1 over duration; subclasses apply it.
using System;
using UnityEngine;

// Concrete (unlike NGUI's) so that scene wiring can fill UITweener fields with a working component.
public class UITweener : MonoBehaviour
{
    public float duration = 1f;

    private float mFactor;
    private float mDirection = 1f;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Math.Clamp(value, 0f, 1f); }
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
        // A zero duration reaches the end at once; otherwise this applies the current state.
        Step(0f);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection < 0f ? 1f : 0f;
        OnUpdate(mFactor, false);
    }

    // Like NGUI, tweens ignore Time.timeScale.
    private void Update()
    {
        Step(Time.unscaledDeltaTime);
    }

    private void Step(float delta)
    {
        mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;
        bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
        mFactor = Math.Clamp(mFactor, 0f, 1f);
        OnUpdate(mFactor, finished);
        if (finished)
        {
            enabled = false;
        }
    }

    protected virtual void OnUpdate(float factor, bool isFinished)
    {
    }
}
