using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A friend list row: the other player's name, last login and leader card.
/// </summary>
public class UIFriendListEntry : UIEntry<UserFriendModel>
{
	public Text NameText;
	public Text LoginText;

	[SerializeField]
	private UICardEntry cardEntry;

	public UICardEntry CardEntry
	{
		get { return cardEntry; }
	}

	public override void OnInitialize(UserFriendModel model)
	{
		NameText.text = model.user.nickname;
		LoginText.text = ApiManager.ConvertTimes(model.user.login_ts).ToString("yyyy/MM/dd HH:mm");
		cardEntry.Initialize(model.user.card);
	}
}
