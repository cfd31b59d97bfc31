/*
 * Stone list for a combine. Tapping a stone that is in stock opens the count picker at that
 * stone's position, using the stone's selected and total counts. When the picker is confirmed,
 * that stone and the chosen count are passed on through OnTapped_StoneCount. SelectedEntry links
 * the tap to the later confirmation.
 */
using UnityEngine;

public class MainUI_Combine_StoneMaterialMenu : MainUI_StoneController {
    #region Exposed Attributes
    public UIStoneCountController StoneCountController;
    public System.Action<UIStoneEntry, int> OnTapped_StoneCount;
    #endregion
    #region Attributes
    private UIStoneEntry SelectedEntry;
    #endregion
    #region Initializations

    void Awake()
    {
        StoneCountController.OnTapped_Confirm += OnTap_CountConfirm;
    }

    public void OnReset()
    {
        StoneCountController.Reset();
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();

        StoneCountController.Reset();
    }
    #endregion
    #region Events
    protected override void OnTap_StoneEntry(UIStoneEntry stoneEntry)
    {
        // Stones with a total count of zero ignore the tap and never open the picker.
        if (stoneEntry.TotalCount > 0)
        {
            SelectedEntry = stoneEntry;
        
            if(SelectedEntry != null)
            {
                StoneCountController.Initialize(stoneEntry.transform.position, 0, stoneEntry.SelectedCount, stoneEntry.TotalCount);
            }
        }
    }

    public void OnTap_CountConfirm(int count)
    {
        if (OnTapped_StoneCount != null)
        {
            // SelectedEntry is the stone that was last tapped with stock, and it is the one the
            // confirmed count goes with.
            OnTapped_StoneCount(SelectedEntry, count);
        }
    }
    #endregion
}
