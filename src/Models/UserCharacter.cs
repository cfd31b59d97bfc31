namespace Models
{
	/// <summary>
	/// A character the player has, with its own level shared by all its cards.
	/// </summary>
	public class UserCharacter : WebModelBase
	{
		public int id { get; set; }

		public int character_id { get; set; }

		public int level { get; set; }

		public MasterData_CharacterLevel CharacterLevel
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.CharacterLevels.Find((MasterData_CharacterLevel x) => x.level == level); }
		}
	}
}
