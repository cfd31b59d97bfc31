using UnityEngine.UI;

/// <summary>
/// A player of the support list: the name and the card lent.
/// </summary>
public class UISupportEntry : UIEntry<Models.PlayerInfoModel>
{
    public Text UserName;
    public UICardEntry CardEntry;

    public override void OnInitialize(Models.PlayerInfoModel model)
    {
        UserName.text = model.nickname;
        CardEntry.Initialize(new Models.PlayerCharacterModel(model.characters[0]));
    }
}
