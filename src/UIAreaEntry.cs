using UnityEngine.UI;

/// <summary>
/// An area of the area list: its name; the centred one grows (ScaleTweener).
/// </summary>
public class UIAreaEntry : UIEntry<Models.MasterData_Area>
{
    public UITweener ScaleTweener;
    public Text AreaName;

    public override void OnInitialize(Models.MasterData_Area model)
    {
        ScaleTweener.ResetToBeginning();
        AreaName.text = model.name;
    }
}
