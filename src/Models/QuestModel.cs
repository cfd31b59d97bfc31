namespace Models
{
	/// <summary>
	/// The quest being chosen or played: what the player picked in the quest menus.
	/// </summary>
	public class QuestModel
	{
		public MasterData_Area.AreaTypes SelectedAreaType { get; set; }

		public MasterData_Area SelectedArea { get; set; }

		public MasterData_Chapter SelectedChapter { get; set; }

		public MasterData_Quest SelectedQuest { get; set; }

		/// <summary>
		/// The support players picked for a solo quest (the support list).
		/// </summary>
		public System.Collections.Generic.List<PlayerInfoModel> SelectedSupports { get; } = new System.Collections.Generic.List<PlayerInfoModel>();

		public bool IsOnlineQuest { get; set; }

		public CurrentBattleDeck CurrentDeck { get; set; }

		public System.Collections.Generic.List<CurrentBattleDeck> OnlineDecks { get; } = new System.Collections.Generic.List<CurrentBattleDeck>();

		public QuestRunData Data { get; private set; } = new QuestRunData();

		/// <summary>
		/// Forgets the quest run; the menu selection stays so the player comes back to it.
		/// </summary>
		public void Clear()
		{
			IsOnlineQuest = false;
			CurrentDeck = null;
			OnlineDecks.Clear();
			Data = new QuestRunData();
		}
	}
}
