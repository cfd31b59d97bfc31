/*
 * Posts a card or gadget evolution with the base id, the evolution id and the chosen material ids.
 * On success it merges new cards, gadgets and stones from the response, removes the sent materials
 * from the user's inventory and sets Succeeded. Callers read Succeeded after the returned
 * coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Models;

/// <summary>
/// Sends an evolution of a card or gadget with its materials; the evolved object keeps the base's id, and the materials
/// and stones it took are gone.
/// </summary>
public class MainUI_Evolution_APIController : APIMonoBehaviour
{
    private const string CardEvolutionPath = "card/evolution";
    private const string GadgetEvolutionPath = "gadget/evolution";

    public bool Succeeded { get; private set; }

    private IUserObject sentBase;
    /// <summary>
    /// Kept from DoAPI for OnApiSuccess, which runs after the request and no longer has the call's
    /// arguments.
    /// </summary>
    private ArrayList sentMaterials;

    public Coroutine DoAPI(IUserObject baseObject, IMasterData_ObjectEvolution evolution, List<UserCard> cards, List<UserGadget> gadgets)
    {
        // Cleared first, so a failed request leaves it false.
        Succeeded = false;
        Hashtable data = new Hashtable();
        data["base_id"] = baseObject.id;
        data["evolution_id"] = evolution is MasterData_CardEvolution ? (evolution as MasterData_CardEvolution).evolution_id : (evolution as MasterData_GadgetEvolution).evolution_id;
        // Only the list matching the base's type is sent; for a gadget base the cards list is
        // ignored, and for a card base the gadgets list.
        data["material_ids"] = sentMaterials = new ArrayList(baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? cards.ConvertAll(x => x.id) : gadgets.ConvertAll(x => x.id));
        sentBase = baseObject;
        return DoAPI(baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? CardEvolutionPath : GadgetEvolutionPath, data, true);
    }

    protected override void OnApiSuccess(Hashtable data)
    {
        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewCardsFromHashtable(data);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.AddNewGadgetsFromHashtable(data);
        MonoSingleton<WebModelData>.GetInstance.UserInfos.MergeStonesFromHashtable(data);
        foreach (int id in sentMaterials)
        {
            if (sentBase.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserCard(id);
            }
            else
            {
                MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserGadget(id);
            }
        }
        Succeeded = true;
    }
}
