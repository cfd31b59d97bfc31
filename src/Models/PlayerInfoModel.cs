namespace Models
{
	/// <summary>
	/// What a player shows the other players of an online quest; sent as a Photon player property.
	/// </summary>
	public class PlayerInfoModel : WebModelBase
	{
		public string nickname { get; set; }

		public string view_id { get; set; }

		public bool IsOnline { get; set; }

		public int GetTotalLuck()
		{
			int luck = 0;
			characters.ForEach(x => luck += x.luck);
			return luck;
		}

		/// <summary>
		/// The cards the player lends; a support shows its first one.
		/// </summary>
		public System.Collections.Generic.List<PlayerCharacterModel> characters { get; set; } = new System.Collections.Generic.List<PlayerCharacterModel>();

		public static PlayerInfoModel GenerateMyModel()
		{
			UserInfos userInfos = MonoSingleton<WebModelData>.GetInstance.UserInfos;
			PlayerInfoModel model = new PlayerInfoModel();
			model.nickname = userInfos.nickname;
			model.view_id = userInfos.view_id;
			if (userInfos.CurrentDeck != null)
			{
				// Each card with its slot's gadgets and its character's level, as the deck shows it.
				model.characters = userInfos.CurrentDeck.DeckCharacters.FindAll(x => x.MainCard != null).ConvertAll<PlayerCharacterModel>(x =>
				{
					PlayerCharacterModel character = new PlayerCharacterModel(x.MainCard);
					character.SetGadgetsAndCharacterBonus(x.Gadgets, x.MainCard.UserCharacter.level);
					return character;
				});
			}
			return model;
		}
	}
}
