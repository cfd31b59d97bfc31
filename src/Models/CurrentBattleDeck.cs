namespace Models
{
	/// <summary>
	/// The deck a player takes into the quest being played.
	/// </summary>
	public class CurrentBattleDeck
	{
		public PlayerInfoModel PlayerOwner { get; private set; }

		public System.Collections.Generic.List<BattleCharacterModel> Characters { get; } = new System.Collections.Generic.List<BattleCharacterModel>();

		/// <summary>
		/// The deck holds the owner's cards, so another player's deck comes from its player info alone.
		/// </summary>
		public CurrentBattleDeck(PlayerInfoModel playerOwner)
		{
			PlayerOwner = playerOwner;
			playerOwner.characters.ForEach(x => Characters.Add(BattleCharacterModel.FromCharacter(x)));
		}
	}
}
