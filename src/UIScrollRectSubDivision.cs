using System;
using UnityEngine;

/// <summary>
/// ページ単位でスクロールするビュー: Content の子がページ、CurrSubDivision が表示中のページ
/// </summary>
public class UIScrollRectSubDivision : MonoBehaviour
{
	public Transform Content;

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
		if (OnChangeCurrSubDivision != null)
		{
			OnChangeCurrSubDivision(subDivision);
		}
	}
}
