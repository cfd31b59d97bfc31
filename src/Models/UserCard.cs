namespace Models
{
	/// <summary>
	/// A card the player owns; exp is gathered toward the next level.
	/// </summary>
	public class UserCard : PlayerCharacterModel, IUserObject
	{
		public int id { get; set; }

		public int exp { get; set; }

		public int level_type
		{
			get { return Card.level_type; }
		}

		public int model_id
		{
			get { return Card.model_id; }
		}

		public int voice_id
		{
			get { return Card.voice_id; }
		}

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return ApiConstants.ObjectTypes.Card; }
		}

		public bool IsMaxLevel
		{
			get { return level >= MaxLevel; }
		}

		public bool IsLuckMax
		{
			get { return luck >= Card.max_luck; }
		}

		public UserCharacter UserCharacter
		{
			get { return MonoSingleton<WebModelData>.GetInstance.UserInfos.GetUserCharacterForCharacterID(Card.character_id); }
		}

		/// <summary>
		/// Favorites are kept on this device.
		/// </summary>
		public bool IsFavorite
		{
			get { return PlayerPrefsHelper.IsCardFavorite(this); }
			set { PlayerPrefsHelper.SetCardFavorite(this, value); }
		}
	}
}
