using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Models;

/// <summary>
/// Sends an evolution of a card or gadget with its materials; the evolved object keeps the base's id.
/// </summary>
public class MainUI_Evolution_APIController : APIMonoBehaviour
{
    private const string CardEvolutionPath = "card/evolution";
    private const string GadgetEvolutionPath = "gadget/evolution";

    public bool Succeeded { get; private set; }

    public Coroutine DoAPI(IUserObject baseObject, IMasterData_ObjectEvolution evolution, List<UserCard> cards, List<UserGadget> gadgets)
    {
        Succeeded = false;
        Hashtable data = new Hashtable();
        data["base_id"] = baseObject.id;
        data["evolution_id"] = evolution is MasterData_CardEvolution ? (evolution as MasterData_CardEvolution).evolution_id : (evolution as MasterData_GadgetEvolution).evolution_id;
        data["material_ids"] = new ArrayList(baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? cards.ConvertAll(x => x.id) : gadgets.ConvertAll(x => x.id));
        return DoAPI(baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? CardEvolutionPath : GadgetEvolutionPath, data, true);
    }

    protected override void OnApiSuccess(Hashtable data)
    {
        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);
        Succeeded = true;
    }
}
