using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Models;

/// <summary>
/// The combine and evolution animation menu: it shows the result's name and closes itself when its animation ends.
/// </summary>
public class MainUI_CombineEvolAnimationController : AUIMenuEventListener
{
    public Text ResultNameText;
    public float Duration = 1f;

    private static IUserObject result;

    public static Coroutine OpenCombine(IUserObject resultObject)
    {
        return OpenEvolution(null, resultObject);
    }

    /// <summary>
    /// The coroutine ends when the menu is open; the menu closes itself after Duration.
    /// </summary>
    public static Coroutine OpenEvolution(IUserObject baseObject, IUserObject resultObject)
    {
        result = resultObject;
        return MonoSingleton<UIMenuManager>.GetInstance.OpenMenu(UIMenuDefinitions.Menu.CombineEvolAnimation);
    }

    public override void OnMenuActivate()
    {
        base.OnMenuActivate();
        ResultNameText.text = result is UserCard ? (result as UserCard).Card.card_name : result is UserGadget ? (result as UserGadget).Gadget.gadget_name : "";
        StartCoroutine(Play_IE());
    }

    private IEnumerator Play_IE()
    {
        yield return new WaitForSeconds(Duration);
        MonoSingleton<UIMenuManager>.GetInstance.CloseMenu(UIMenuDefinitions.Menu.CombineEvolAnimation);
    }
}
