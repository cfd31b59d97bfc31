namespace Models
{
	public class MasterData_Adv : WebModelBase
	{
		public int adv_id { get; set; }

		public int chapter_id { get; set; }

		public string name { get; set; }

		public int sort { get; set; }

		public int open_quest_id { get; set; }

		/// <summary>
		/// An adv is unlocked once its opening quest is won; 0 means always unlocked.
		/// </summary>
		public bool IsUnlocked
		{
			get { return MasterData.IsQuestCleared(open_quest_id); }
		}
	}
}
