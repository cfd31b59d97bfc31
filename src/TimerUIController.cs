/*
 * Shows a countdown of targetTime minus currTime as minutes, seconds and hundredths. It starts
 * hidden and is visible only while targetTime is positive.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerUIController : MonoBehaviour
{
    public Text TimeText;
    public Text MilliTimeText;

    int lastRemainingSeconds = -1;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void SetValue(float currTime, float targetTime)
    {
        // Clamping keeps the remaining time from going below zero when currTime overshoots.
        if (currTime > targetTime)
            currTime = targetTime;

        if (targetTime > 0.0f)
        {
            if (TimeText != null)
            {
                var remainingSeconds = targetTime - currTime;
                int remainingSecondsInt = Mathf.FloorToInt(remainingSeconds);
                // The minutes and seconds text is rebuilt only when the whole second changes. For
                // example, 125.37 s left floors to 125 and shows as 02 : 05, with 37 in the
                // hundredths text.
                if (lastRemainingSeconds != remainingSecondsInt)
                {
                    lastRemainingSeconds = remainingSecondsInt;
                    var minutes = remainingSecondsInt / 60;
                    var seconds = remainingSecondsInt % 60;

                    TimeText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
                }
            

                if(MilliTimeText != null)
                    MilliTimeText.text = string.Format(" : {0:00}", Mathf.Min(Mathf.FloorToInt(remainingSeconds % 1f * 100), 99));
            }

            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
