using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A story of the story list: its name, and NEW until it is read.
/// </summary>
public class UIADVEntry : UIEntry<Models.MasterData_Adv>
{
    public Text ADVName;
    public GameObject NewIconObject;

    public override void OnInitialize(Models.MasterData_Adv model)
    {
        ADVName.text = model.name;
        NewIconObject.SetActive(!PlayerPrefsHelper.IsADVRead(model));
    }
}
