using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Models;

/// <summary>
/// One evolution of the evolution base: the evolved card or gadget as the evolution gives it (level 1, a card keeps its
/// luck), and its materials in the material slots. The materials are picked from the player's cards or gadgets of the
/// material's id (not the base, not a favourite, not in a deck); a missing one shows masked, as do stones short of the
/// count. Evolving takes the base at max level and every material.
/// </summary>
public class MainUI_EvolutionEntry : MonoBehaviour
{
    public UIObjectDetails CardDetails;
    public List<UICardCombineMaterialEntry> MaterialEntries = new List<UICardCombineMaterialEntry>();

    public MainUI_EvolutionController EvolutionController { get; set; }
    public IMasterData_ObjectEvolution CardEvolution { get; private set; }
    public List<UserCard> SelectedUserCards = new List<UserCard>();
    public List<UserGadget> SelectedUserGadgets = new List<UserGadget>();

    private static IUserObject baseObject
    {
        get { return MonoSingleton<WebModelData>.GetInstance.CurrentEvolutionBase; }
    }

    public void Initialize(IMasterData_ObjectEvolution evolution)
    {
        CardEvolution = evolution;
        MasterData masterData = MonoSingleton<WebModelData>.GetInstance.MasterData;
        if (evolution is MasterData_CardEvolution)
        {
            UserCard card = baseObject as UserCard;
            CardDetails.Initialize(new PlayerCharacterModel(masterData.Cards.GetCardForCardId((evolution as MasterData_CardEvolution).after_card_id), 1, 1, card.luck));
        }
        else
        {
            CardDetails.Initialize(new GadgetDataModel(masterData.Gadgets.GetGadgetForGadgetId((evolution as MasterData_GadgetEvolution).after_gadget_id), 1));
        }
        RefreshAutoSelect();
    }

    public bool CanEvolve()
    {
        return CardEvolution != null && baseObject != null && baseObject.IsMaxLevel && CardEvolution.materials.TrueForAll(isHeld);
    }

    private bool isHeld(RewardInfo material)
    {
        switch (material.ObjectType)
        {
        case ApiConstants.ObjectTypes.Card:
            return SelectedUserCards.Count(x => x.card_id == material.object_id) >= material.num;
        case ApiConstants.ObjectTypes.Gadget:
            return SelectedUserGadgets.Count(x => x.gadget_id == material.object_id) >= material.num;
        default:
            return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetStoneCount(material.object_id) >= material.num;
        }
    }

    /// <summary>
    /// Picks the materials again from the player's inventory and shows them, one slot a card or gadget and one slot a
    /// stone with its count.
    /// </summary>
    public void RefreshAutoSelect()
    {
        UserInfos user = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        MasterData masterData = MonoSingleton<WebModelData>.GetInstance.MasterData;
        SelectedUserCards.Clear();
        SelectedUserGadgets.Clear();
        MaterialEntries.ForEach(x => x.Clear());
        int slot = 0;
        foreach (RewardInfo material in CardEvolution.materials)
        {
            if (material.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                List<UserCard> cards = user.card.FindAll(x => x.card_id == material.object_id && x.id != baseObject.id && !x.IsFavorite && !user.AnyDeckContainsUserCard(x.id)).Take(material.num).ToList();
                SelectedUserCards.AddRange(cards);
                for (int i = 0; i < material.num; i++, slot++)
                {
                    if (i < cards.Count)
                    {
                        MaterialEntries[slot].Initialize(cards[i]);
                    }
                    else
                    {
                        MaterialEntries[slot].Initialize(new PlayerCharacterModel(masterData.Cards.GetCardForCardId(material.object_id), 1, 1));
                    }
                    MaterialEntries[slot].SetMaskVisible(i >= cards.Count);
                }
            }
            else if (material.ObjectType == ApiConstants.ObjectTypes.Gadget)
            {
                List<UserGadget> gadgets = user.gadget.FindAll(x => x.gadget_id == material.object_id && x.id != baseObject.id && !x.IsFavorite && !user.AnyDeckContainsGadget(x.id)).Take(material.num).ToList();
                SelectedUserGadgets.AddRange(gadgets);
                for (int i = 0; i < material.num; i++, slot++)
                {
                    if (i < gadgets.Count)
                    {
                        MaterialEntries[slot].Initialize(gadgets[i]);
                    }
                    else
                    {
                        MaterialEntries[slot].Initialize(new GadgetDataModel(masterData.Gadgets.GetGadgetForGadgetId(material.object_id), 1));
                    }
                    MaterialEntries[slot].SetMaskVisible(i >= gadgets.Count);
                }
            }
            else
            {
                int owned = user.GetStoneCount(material.object_id);
                MaterialEntries[slot].Initialize(masterData.Stones.GetStoneForStoneID(material.object_id), material.num);
                MaterialEntries[slot].SetCount(owned, owned >= material.num ? Color.white : Color.red);
                MaterialEntries[slot++].SetMaskVisible(owned < material.num);
            }
        }
    }

    public void Reset()
    {
        CardEvolution = null;
        SelectedUserCards.Clear();
        SelectedUserGadgets.Clear();
    }
}
