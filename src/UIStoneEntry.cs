using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stone icon: the stone's name and a count, with the count held beside it unless hidden; a picked stone shows how
/// many are picked, worded as used (CONSUMPTION) or as a count (CROSS).
/// </summary>
public class UIStoneEntry : MonoBehaviour
{
	public enum eTextType
	{
		CROSS,
		CONSUMPTION
	}

	public Text NameText;

	public Text CountText;

	public Text TotalCountText;

	private eTextType textType = eTextType.CROSS;

	public int TotalCount { get; private set; }

	public int SelectedCount { get; private set; }

	public MasterData_Stone Stone { get; private set; }

	public event Action<UIStoneEntry> OnTapped;

	public bool IsTotalCountVisible
	{
		get { return TotalCountText.gameObject.activeSelf; }
		set { TotalCountText.gameObject.SetActive(value); }
	}

	public void Initialize(MasterData_Stone stone, int totalCount, int count)
	{
		Stone = stone;
		NameText.text = stone.name;
		TotalCount = totalCount;
		TotalCountText.text = totalCount.ToString();
		SetSelectedCount(count);
	}

	public void Initialize(UserStone stone)
	{
		Initialize(stone.Stone, stone.num, stone.num);
	}

	public void LockUseTextType(eTextType type)
	{
		textType = type;
	}

	public void SetSelectedCount(int count)
	{
		SelectedCount = count;
		CountText.text = textType == eTextType.CROSS ? $"x{count.ToString()}" : string.Format(Localization.Get("Stone_Consumption"), count);
	}

	public void OnTap()
	{
		if (OnTapped != null)
		{
			OnTapped(this);
		}
	}
}
