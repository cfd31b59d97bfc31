/*
 * Reference-counted loading overlay that shows one icon picked at random by weight. Only the first
 * Open actually opens the dialog and picks an icon, and each Open adds one lock. Each Close
 * removes a lock, and the dialog closes only at zero, so nested callers share one overlay.
 * ForceClose drops all locks at once, and escape cannot dismiss the dialog.
 */
using System;
using UnityEngine;

public class DialogLoadingIconController : ADialog
{
    [Serializable]
    public class LoadingIconProbability
    {
        public GameObject Icon;

        [Range(0f, 1f)]
        public float Ratio = 1f;
    }

    public DialogLoadingIconController.LoadingIconProbability[] LoadingIcons;

    public GameObject CurrentIcon { get; private set; }

    public int LockCount { get; private set; }

    public override bool IsEscapable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Hides every icon so only the one picked at open time is visible.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.LockCount = 0;
        if (this.LoadingIcons != null)
        {
            int iconIndex = 0;
            while (iconIndex < this.LoadingIcons.Length)
            {
                this.LoadingIcons[iconIndex].Icon.SetActive(false);
                iconIndex++;
            }
        }
    }

    /// <summary>
    /// A roll r in [0,1] walks the list, subtracting ratios. With ratios 0.3 and 0.7 and r = 0.5,
    /// the first fails, r drops to 0.2 and the second is chosen. If the ratios sum below the roll,
    /// the first icon is used; the result is null only when there are no icons.
    /// </summary>
    private GameObject GetRandomLoadingIcon()
    {
        if (this.LoadingIcons != null)
        {
            float remainingRatio = UnityEngine.Random.Range(0f, 1f);
            int iconIndex = 0;
            while (iconIndex < this.LoadingIcons.Length)
            {
                if (this.LoadingIcons[iconIndex].Ratio >= remainingRatio)
                {
                    return this.LoadingIcons[iconIndex].Icon;
                }
                remainingRatio -= this.LoadingIcons[iconIndex].Ratio;
                iconIndex++;
            }
            if (this.LoadingIcons.Length > 0)
            {
                return this.LoadingIcons[0].Icon;
            }
        }
        return null;
    }

    public void OpenDialog()
    {
        this.Open();
    }

    public override void Open()
    {
        if (this.LockCount == 0)
        {
            base.Open();
            if (this.CurrentIcon != null)
            {
                this.CurrentIcon.SetActive(false);
            }
            this.CurrentIcon = this.GetRandomLoadingIcon();
            if (this.CurrentIcon != null)
            {
                this.CurrentIcon.SetActive(true);
            }
        }
        this.LockCount++;
    }

    public override void Close()
    {
        // Clamped so extra closes cannot make the count negative.
        this.LockCount = Mathf.Max(0, this.LockCount - 1);
        if (this.LockCount <= 0)
        {
            if (this.CurrentIcon != null)
            {
                this.CurrentIcon.SetActive(false);
            }
            base.Close();
        }
    }

    public void ForceClose()
    {
        this.LockCount = 0;
        this.Close();
    }
}
