/*
 * Sends a gacha draw request for one price and, on success, keeps the cards, gadgets, stones and
 * bonuses it gave for the caller to read. Success and the result lists are reset at each call, so
 * read them only after the returned coroutine ends.
 */
using Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUI_Gacha_APIController : APIMonoBehaviour
{
	MasterData_GachaPrice GachaPrice;

	[System.NonSerialized]
	public List<UserCard> NewCards = new List<UserCard>();
	[System.NonSerialized]
	public List<UserGadget> NewGadgets = new List<UserGadget>();
	[System.NonSerialized]
	public List<UserStone> NewStones = new List<UserStone>();
    [System.NonSerialized]
    public List<MasterData_GachaBonus> NewBonuses = new List<MasterData_GachaBonus>();
            
	public bool Success
	{
		get;
		private set;
	}

	public Coroutine DoAPI(MasterData_GachaPrice gachaPrice)
	{
		Success = false;
		GachaPrice = gachaPrice;

		if (NewCards != null)
		{
			NewCards.Clear();
		}

		if (NewGadgets != null)
		{
			NewGadgets.Clear();
		}

		if (NewStones != null)
		{
			NewStones.Clear();
		}

		if (NewBonuses != null)
		{
			NewBonuses.Clear();
		}

		Hashtable postData = new Hashtable();
		postData.Add("gacha_id", gachaPrice.gacha_id);
		postData.Add("draw_count", gachaPrice.draw_count);

		return DoAPI("gacha/draw", postData, true);
	}

	protected override void OnApiSuccess(Hashtable data)
	{
		base.OnApiSuccess(data);

		Success = true;

		// The card and gadget lists are replaced with what the user data returns, not filled in
		// place.
		NewCards = WebModelData.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
		NewGadgets = WebModelData.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);

		NewStones.Clear();
		// Each stone entry sets the held count for its id before joining NewStones.
		if (data != null && data.ContainsKey("stone_get"))
		{
			ArrayList stoneList = data["stone_get"] as ArrayList;
			for (int i = 0; i < stoneList.Count; i++)
			{
				UserStone stone = new UserStone();
				Hashtable stoneData = stoneList[i] as Hashtable;
				stone.LoadData(stoneData);

				WebModelData.GetInstance.UserInfos.SetStoneCount(stone.id, stone.num);

				NewStones.Add(stone);
			}
		}

        // Bonuses come from the price sent, not from the response.
        NewBonuses = WebModelData.GetInstance.MasterData.GachaBonuses.GetBonusForBonusID(GachaPrice.bonus_id);

		// Response stones and items are merged after the per-stone counts are set.
		WebModelData.GetInstance.UserInfos.MergeStonesFromHashtable(data);
		WebModelData.GetInstance.UserInfos.MergeItemsFromHashtable(data);
		MainUI_UserInfoController.Refresh();
	}
}
