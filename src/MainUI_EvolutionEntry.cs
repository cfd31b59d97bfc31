using System.Collections.Generic;
using UnityEngine;
using Models;

/// <summary>
/// One evolution of the evolution base: the evolved card or gadget at the base's level. The evolutions of the master
/// data need no materials, so the base at max level is all it takes.
/// </summary>
public class MainUI_EvolutionEntry : MonoBehaviour
{
    public UIObjectDetails CardDetails;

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
            CardDetails.Initialize(new PlayerCharacterModel(masterData.Cards.GetCardForCardId((evolution as MasterData_CardEvolution).after_card_id), card.level, 1, card.luck));
        }
        else
        {
            UserGadget gadget = baseObject as UserGadget;
            CardDetails.Initialize(new GadgetDataModel(masterData.Gadgets.GetGadgetForGadgetId((evolution as MasterData_GadgetEvolution).after_gadget_id), gadget.level));
        }
    }

    public bool CanEvolve()
    {
        return CardEvolution != null && baseObject != null && baseObject.IsMaxLevel;
    }

    public void RefreshAutoSelect()
    {
        SelectedUserCards.RemoveAll(x => x.IsFavorite);
        SelectedUserGadgets.RemoveAll(x => x.IsFavorite);
    }

    public void Reset()
    {
        CardEvolution = null;
        SelectedUserCards.Clear();
        SelectedUserGadgets.Clear();
    }
}
