namespace Models
{
	/// <summary>
	/// The deck a player takes into the quest being played.
	/// </summary>
	public class CurrentBattleDeck
	{
		public PlayerInfoModel PlayerOwner { get; private set; }

		public System.Collections.Generic.List<BattleCharacterModel> Characters { get; } = new System.Collections.Generic.List<BattleCharacterModel>();

		public CurrentBattleDeck(PlayerInfoModel playerOwner)
		{
			PlayerOwner = playerOwner;
		}
	}
}
