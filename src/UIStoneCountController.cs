/*
 * Shows a count picker at a given position, keeps its count between min and max through the plus
 * and minus taps, and on confirm hides itself and hands the count on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The count picker shown by a stone: a count between a minimum and a maximum, confirmed through OnTapped_Confirm.
/// </summary>
public class UIStoneCountController : MonoBehaviour
{
    public Text CountText;

    private int min;

    private int max;

    private int count;

    public event Action<int> OnTapped_Confirm;

    public void Initialize(Vector3 position, int minCount, int currentCount, int maxCount)
    {
        transform.position = position;
        min = minCount;
        max = maxCount;
        // min and max are stored first so the starting count is clamped too: min 1, max 5, current
        // 7 shows 5.
        SetCount(currentCount);
        gameObject.SetActive(true);
    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }

    public void OnTap_Plus()
    {
        SetCount(count + 1);
    }

    public void OnTap_Minus()
    {
        SetCount(count - 1);
    }

    public void OnTap_Confirm()
    {
        // The picker is hidden before listeners hear the count, so a listener calling Initialize
        // again leaves it shown.
        Reset();
        if (OnTapped_Confirm != null)
        {
            OnTapped_Confirm(count);
        }
    }

    private void SetCount(int value)
    {
        count = Mathf.Clamp(value, min, max);
        CountText.text = count.ToString();
    }
}
