namespace Models
{
	/// <summary>
	/// The deck a player takes into the quest being played.
	/// </summary>
	public class CurrentBattleDeck
	{
		public PlayerInfoModel PlayerOwner { get; private set; }

		public CurrentBattleDeck(PlayerInfoModel playerOwner)
		{
			PlayerOwner = playerOwner;
		}
	}
}
