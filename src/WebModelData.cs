using System.Collections.Generic;
using Models;

/// <summary>
/// Everything the client knows from the server: the account, the player's data, the master data
/// and the current menu selections. It lives until the game is reset.
/// </summary>
public class WebModelData : MonoSingleton<WebModelData>
{
	public UserAccount UserAccount { get; private set; }

	public UserInfos UserInfos { get; private set; }

	public MasterData MasterData { get; private set; }

	public VersionModel CurrentVersionInfo { get; set; }

	public QuestModel CurrentQuestModel { get; private set; }

	/// <summary>
	/// The support players offered for the current quest.
	/// </summary>
	public List<UserFriendModel> CurrentSupports { get; set; }

	/// <summary>
	/// The card or gadget being combined into, or evolved.
	/// </summary>
	public IUserObject CurrentCombineBase { get; set; }

	public IUserObject CurrentEvolutionBase { get; set; }

	protected override void Awake()
	{
		base.Awake();
		UserAccount = UserAccount.Load();
		UserInfos = new UserInfos();
		MasterData = new MasterData();
		CurrentQuestModel = new QuestModel();
	}
}
