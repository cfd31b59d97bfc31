/*
 * Shows the combine base from WebModelData.CurrentCombineBase, with the count and expected exp of
 * the materials held by the loaded material selection menu. Combining posts the base id, the card
 * or gadget ids and the stone counts to card/combine or gadget/combine. On success it merges the
 * response into UserInfos, removes the materials and clears the selection. It then stores the
 * refreshed base as the current base, plays the animation menu and opens the base's details once
 * that menu has closed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Models;

/// <summary>
/// Shows the combine base and the materials picked in the material selection menu; the combine request spends the
/// coins and materials, then the animation and the base's new details follow.
/// </summary>
public class MainUI_CombineController : AUIMenuEventListener
{
    private const string CardCombinePath = "card/combine";
    private const string GadgetCombinePath = "gadget/combine";

    public UICardCombineMaterialEntry BaseEntry;
    public Text MaterialCountText;
    public Text ExpText;

    private APIGenericController apiController;
    /// <summary>
    /// Set by the API result handler; DoCombine_IE clears it before the request and reads it after,
    /// so a failed request stops the combine before any material is removed.
    /// </summary>
    private bool succeeded;

    void Awake()
    {
        apiController = GetComponent<APIGenericController>();
        // The handler fires for every request this controller sends; updateUserInfo runs only on
        // NO_ERROR.
        apiController.OnReceivedApiResult += (error, data) => succeeded = error == ApiConstants.RequestErrors.NO_ERROR && updateUserInfo(data);
    }

    /// <summary>
    /// Null when the material selection menu is not loaded, which refresh reads as zero materials
    /// and OnTap_Combine as nothing to combine.
    /// </summary>
    private MainUI_Combine_MaterialSelectionController selection
    {
        get
        {
            UIMenu menu = MonoSingleton<UIMenuManager>.GetInstance.GetLoadedUIMenu(UIMenuDefinitions.Menu.Combine_MaterialSelection);
            return menu == null ? null : menu.MenuEventListener as MainUI_Combine_MaterialSelectionController;
        }
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        refresh();
    }

    public override void OnGainFocus()
    {
        base.OnGainFocus();
        refresh();
    }

    private void refresh()
    {
        IUserObject baseObject = MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase;
        if (baseObject is UserCard)
        {
            BaseEntry.Initialize(baseObject as UserCard);
        }
        else if (baseObject is UserGadget)
        {
            BaseEntry.Initialize(baseObject as UserGadget);
        }
        MainUI_Combine_MaterialSelectionController materials = selection;
        // Example: 2 cards, 1 gadget and 3 stone entries give 6; each selected stone entry counts
        // once, whatever its SelectedCount.
        int count = materials == null ? 0 : materials.SelectedCards.Count + materials.SelectedGadgets.Count + materials.SelectedStones.Count;
        MaterialCountText.text = count.ToString();
        ExpText.text = materials == null ? "0" : ApiConstants.GetCombineExpGain(baseObject, materials.SelectedCards, materials.SelectedGadgets, materials.SelectedStones).ToString();
    }

    public void OnTap_Materials()
    {
        MonoSingleton<UIMenuManager>.GetInstance.ReplaceMenu(UIMenuDefinitions.Menu.Combine_MaterialSelection);
    }

    public void OnTap_Combine()
    {
        MainUI_Combine_MaterialSelectionController materials = selection;
        if (materials != null && materials.SelectedCards.Count + materials.SelectedGadgets.Count + materials.SelectedStones.Count > 0)
        {
            StartCoroutine(DoCombine_IE(materials));
        }
    }

    private IEnumerator DoCombine_IE(MainUI_Combine_MaterialSelectionController materials)
    {
        IUserObject baseObject = MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase;
        Hashtable data = new Hashtable();
        data["base_id"] = baseObject.id;
        // Cards and gadgets share material_ids; each stone is sent as an id and num pair.
        ArrayList ids = new ArrayList(), stones = new ArrayList();
        materials.SelectedCards.ForEach(x => ids.Add(x.Card.id));
        materials.SelectedGadgets.ForEach(x => ids.Add(x.Gadget.id));
        materials.SelectedStones.ForEach(x => stones.Add(new Hashtable { { "id", x.Stone.stone_id }, { "num", x.SelectedCount } }));
        data["material_ids"] = ids;
        data["stone"] = stones;
        succeeded = false;
        yield return apiController.LaunchRequest(baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? CardCombinePath : GadgetCombinePath, data, true);
        if (!succeeded)
        {
            yield break;
        }
        // Runs only after success; the base's object type decides whether each id is removed from
        // the user's cards or gadgets.
        foreach (int id in ids)
        {
            if (baseObject.ObjectType == ApiConstants.ObjectTypes.Card)
            {
                MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserCard(id);
            }
            else
            {
                MonoSingleton<WebModelData>.GetInstance.UserInfos.RemoveUserGadget(id);
            }
        }
        materials.Reset();
        // The refreshed base replaces the old one under the same id.
        IUserObject result = baseObject.ObjectType == ApiConstants.ObjectTypes.Card
            ? (IUserObject)MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCardForID(baseObject.id)
            : MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserGadgetForID(baseObject.id);
        // Stored so the later refresh shows the combined base, not the object sent in the request.
        MonoSingleton<WebModelData>.GetInstance.CurrentCombineBase = result;
        yield return MainUI_CombineEvolAnimationController.OpenCombine(result);
        // OpenCombine only waits until the menu opens; this loop waits frame by frame until the
        // menu closes after its Duration, and only then does the details dialog open.
        while (MonoSingleton<UIMenuManager>.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
        {
            yield return null;
        }
        if (result is UserCard)
        {
            DialogManager.OpenDialog_CardDetails(result as UserCard, true, true);
        }
        else
        {
            DialogManager.OpenDialog_GadgetDetails(result as UserGadget, true, true);
        }
        refresh();
    }

    private bool updateUserInfo(Hashtable data)
    {
        UserInfos infos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
        infos.AddNewCardsFromHashtable(data);
        infos.AddNewGadgetsFromHashtable(data);
        infos.MergeItemsFromHashtable(data);
        infos.MergeStonesFromHashtable(data);
        // Always true, so success depends on the error code alone.
        return true;
    }
}
