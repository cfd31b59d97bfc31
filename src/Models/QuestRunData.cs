namespace Models
{
	/// <summary>
	/// State of the quest run being played.
	/// </summary>
	public class QuestRunData
	{
		/// <summary>
		/// True when the run resumes a saved one: the battle starts from the saved map.
		/// </summary>
		public bool ShouldExecuteInGameLoad { get; set; }

		public bool IsQuestMaster { get; set; } = true;

		/// <summary>
		/// Enemy id -> the drop it carries (1 coin, 2 common, 3 rare), from the quest start.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, int> EnemyDrops { get; set; }

		/// <summary>
		/// The quest finish's answer.
		/// </summary>
		public System.Collections.Hashtable QuestResultData { get; set; }

		public System.Collections.Generic.List<MasterData_DropObject> QuestDrops { get; set; } = new System.Collections.Generic.List<MasterData_DropObject>();

		/// <summary>
		/// The other players of a multiplayer quest: the owners of the network decks spawned in the battle.
		/// </summary>
		public System.Collections.Generic.List<PlayerInfoModel> memberData
		{
			get { return MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.OnlineDecks.ConvertAll(x => x.PlayerOwner); }
		}

		/// <summary>
		/// Everyone who played: the player first, then the other players.
		/// </summary>
		public System.Collections.Generic.List<PlayerInfoModel> ParticipatingPlayers
		{
			get
			{
				var players = new System.Collections.Generic.List<PlayerInfoModel> { PlayerInfoModel.GenerateMyModel() };
				players.AddRange(memberData);
				return players;
			}
		}

		public System.Collections.Generic.List<PlayerInfoModel> memberList
		{
			get { return ParticipatingPlayers; }
		}

		/// <summary>
		/// The summed rarity of the player's battle deck.
		/// </summary>
		public int totalRarity
		{
			get
			{
				int rarity = 0;
				var deck = MonoSingleton<WebModelData>.GetInstance.CurrentQuestModel.CurrentDeck;
				if (deck != null)
				{
					deck.Characters.ForEach(x => rarity += x.MasterCard != null ? x.MasterCard.rarity_id : 0);
				}
				return rarity;
			}
		}
	}
}
