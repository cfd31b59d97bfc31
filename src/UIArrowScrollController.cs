/*
 * Enables or disables a pair of arrow buttons to match the current subdivision of a
 * UIScrollRectSubDivision, and moves that subdivision by one step when an arrow is tapped.
 * Subscriptions made on enable are removed on disable, so the buttons follow changes only while
 * this component is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrowScrollController : MonoBehaviour
{
	public Button LeftArrowButton;
	public Button RightArrowButton;
	public UIScrollRectSubDivision ScrollRectSub;


	#region MonoBehaviour
	void OnEnable()
	{
		if (ScrollRectSub != null)
		{
			ScrollRectSub.OnChangeCurrSubDivision += OnChangeSubDivision;
			ScrollRectSub.OnChangeTotalSubDivision += OnChangeSubDivision;
			// Syncs the buttons right away, because the position may have changed while the
			// component was disabled and received no events.
			refreshVisual(true);
		}
	}

	void OnDisable()
	{
		if (ScrollRectSub != null)
		{
			ScrollRectSub.OnChangeCurrSubDivision -= OnChangeSubDivision;
			ScrollRectSub.OnChangeTotalSubDivision -= OnChangeSubDivision;
		}
	}
	#endregion


	#region OnEvent
	private void OnChangeSubDivision(int newSubDivision)
	{
		refreshVisual();
	}
	#endregion


	#region Internals
	private void refreshVisual(bool isFirstRefresh = false)
	{
		if (ScrollRectSub.CurrSubDivision <= 0)
		{
			LeftArrowButton.interactable = false;
		}
		else
		{
			LeftArrowButton.interactable = true;
		}

		// The valid range is 0 through SubDivisions inclusive. For example, with SubDivisions 3,
		// position 3 disables the right arrow and position 0 disables the left.
		if (ScrollRectSub.CurrSubDivision >= ScrollRectSub.SubDivisions)
		{
			RightArrowButton.interactable = false;
		}
		else
		{
			RightArrowButton.interactable = true;
		}
	}
	#endregion


	#region Public
	public void OnTap_Left()
	{
		if (ScrollRectSub != null && ScrollRectSub.CurrSubDivision > 0)
		{
			ScrollRectSub.LaunchMoveProcess(ScrollRectSub.CurrSubDivision - 1);
			SoundManager.PlayCommonSE(Constants.UISEType.Change);
		}
	}

	public void OnTap_Right()
	{
		if (ScrollRectSub != null && ScrollRectSub.CurrSubDivision < ScrollRectSub.SubDivisions)
		{
			ScrollRectSub.LaunchMoveProcess(ScrollRectSub.CurrSubDivision + 1);
			SoundManager.PlayCommonSE(Constants.UISEType.Change);
		}
	}
	#endregion
}
