/*
 * Plays the tweeners one after another in an endless loop: each enable rewinds them all and starts
 * the first, and Update starts the next once the current one is null or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenSequencer : MonoBehaviour
{
    public UITweener[] Tweeners;

    private int currentTweenerIndex = 0;

    void Start()
    {
        ResetTweens();
    }

    void OnEnable()
    {
        ResetTweens();
    }

    private void ResetTweens()
    {
        if (Tweeners != null && Tweeners.Length > 0)
        {
            for(int i = 0; i < Tweeners.Length; ++i)
            {
                if (Tweeners[i] != null)
                {
                    Tweeners[i].ResetToBeginning();
                }
            }

            currentTweenerIndex = 0;
            if (Tweeners[currentTweenerIndex] != null)
            {
                Tweeners[currentTweenerIndex].PlayForward();
            }
        }

        // With no tweeners the component turns itself off, so Update never indexes an empty array.
        this.enabled = (Tweeners != null && Tweeners.Length > 0);

    }

    void Update()
    {
        // A disabled tweener counts as finished.
        if (Tweeners != null && (Tweeners[currentTweenerIndex] == null || !Tweeners[currentTweenerIndex].enabled))
        {
            currentTweenerIndex++;
            // With three tweeners, index 2 steps to 3 and wraps to 0, repeating the sequence.
            if (currentTweenerIndex >= Tweeners.Length)
            {
                currentTweenerIndex = 0;
            }

            if (Tweeners[currentTweenerIndex] != null)
            {
                Tweeners[currentTweenerIndex].PlayForward();
            }
        }
    }
}
