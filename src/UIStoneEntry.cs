using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stone icon: the stone's name and a count, with the count held beside it unless hidden.
/// </summary>
public class UIStoneEntry : MonoBehaviour
{
	public Text NameText;

	public Text CountText;

	public Text TotalCountText;

	public bool IsTotalCountVisible
	{
		get { return TotalCountText.gameObject.activeSelf; }
		set { TotalCountText.gameObject.SetActive(value); }
	}

	public void Initialize(MasterData_Stone stone, int totalCount, int count)
	{
		NameText.text = stone.name;
		CountText.text = $"x{count.ToString()}";
		TotalCountText.text = totalCount.ToString();
	}

	public void Initialize(UserStone stone)
	{
		Initialize(stone.Stone, stone.num, stone.num);
	}
}
