/*
 * Tracks the current page of a paged view whose pages are the active children of Content, with one
 * toggle icon per page lit for the current page. Icons are added one at a time with CreatePageIcon
 * and destroyed together by ReleaseIconList. Both the warp and the go-to paths set CurrSubDivision
 * and relight the icons, but only GoToSubDivision and LaunchMoveProcess raise
 * OnChangeCurrSubDivision.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ページ単位でスクロールするビュー: Content の子がページ、CurrSubDivision が表示中のページ
/// </summary>
public class UIScrollRectSubDivision : MonoBehaviour
{
	public Transform Content;
	public Toggle PageIconPrefab;
	public Transform PageIconHolder;

	List<Toggle> pageIcons = new List<Toggle>();

	public int CurrSubDivision { get; private set; }

	/// <summary>
	/// The last page index.
	/// </summary>
	public int SubDivisions
	{
		get
		{
			int count = 0;
			foreach (Transform child in Content)
			{
				if (child.gameObject.activeSelf)
				{
					count++;
				}
			}
			// For three active pages this gives 2; no pages and one page both give 0.
			return Mathf.Max(0, count - 1);
		}
	}

	public event Action<int> OnChangeCurrSubDivision;
	public event Action<int> OnChangeTotalSubDivision;

	/// <summary>
	/// Jumps without raising OnChangeCurrSubDivision.
	/// </summary>
	public void WarpToSubDivision(int subDivision)
	{
		CurrSubDivision = subDivision;
		refreshPageIcons();
	}

	/// <summary>
	/// Adds one page's icon, lit when it is the current page.
	/// </summary>
	public void CreatePageIcon(bool isOn)
	{
		Toggle icon = Instantiate(PageIconPrefab.gameObject, PageIconHolder, false).GetComponent<Toggle>();
		icon.gameObject.SetActive(true);
		icon.isOn = isOn;
		pageIcons.Add(icon);
	}

	public void ReleaseIconList()
	{
		foreach (Toggle icon in pageIcons)
		{
			Destroy(icon.gameObject);
		}
		pageIcons.Clear();
	}

	void refreshPageIcons()
	{
		for (int i = 0; i < pageIcons.Count; i++)
		{
			// Icon i stands for page i, so icons must be created in page order; an index past the
			// last icon lights none.
			pageIcons[i].isOn = (i == CurrSubDivision);
		}
	}

	public void WarpToTop()
	{
		WarpToSubDivision(0);
	}

	public void GoToSubDivision(int subDivision)
	{
		LaunchMoveProcess(subDivision);
	}

	public void LaunchMoveProcess(int subDivision)
	{
		CurrSubDivision = subDivision;
		refreshPageIcons();
		if (OnChangeCurrSubDivision != null)
		{
			OnChangeCurrSubDivision(subDivision);
		}
	}
}
