using System;
using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pop-up of a picker showing the picked card or gadget; its confirm button hands the object on through OnConfirm.
/// </summary>
public class UIObjectConfirmationPopUp : MonoBehaviour
{
    public UIObjectDetails Details;

    public Button ConfirmButton;

    private AEntityData_Leveled shownObject;

    public event Action<AEntityData_Leveled> OnConfirm;

    public void Open(UserCard card)
    {
        Details.Initialize(card, true);
        Show(card);
    }

    public void Open(UserGadget gadget)
    {
        Details.Initialize(gadget);
        Show(gadget);
    }

    private void Show(AEntityData_Leveled objectData)
    {
        shownObject = objectData;
        gameObject.SetActive(true);
    }

    public void OnTap_Confirm()
    {
        gameObject.SetActive(false);
        if (OnConfirm != null)
        {
            OnConfirm(shownObject);
        }
    }

    public void OnTap_Cancel()
    {
        gameObject.SetActive(false);
    }
}
