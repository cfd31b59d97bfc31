namespace Models
{
	/// <summary>
	/// A gadget the player owns; exp is gathered toward the next level.
	/// </summary>
	public class UserGadget : GadgetDataModel, IUserObject
	{
		public int id { get; set; }

		public int exp { get; set; }

		public int level_type
		{
			get { return Gadget.level_type; }
		}

		public ApiConstants.ObjectTypes ObjectType
		{
			get { return ApiConstants.ObjectTypes.Gadget; }
		}

		public int Natural_HP
		{
			get { return hp; }
		}

		public int Natural_SP
		{
			get { return sp; }
		}

		public int Natural_ATK
		{
			get { return atk; }
		}

		public int Natural_DEF
		{
			get { return def; }
		}

		/// <summary>
		/// 0 to 1 toward the next level; 1 at max level.
		/// </summary>
		public float ExpRatio
		{
			get
			{
				MasterData_CardLevel cardLevel = CardLevel;
				if (IsMaxLevel || cardLevel == null || cardLevel.exp <= 0)
				{
					return 1f;
				}
				return (float)exp / cardLevel.exp;
			}
		}

		public int ExpUntilNextLevel
		{
			get
			{
				MasterData_CardLevel cardLevel = CardLevel;
				return IsMaxLevel || cardLevel == null ? 0 : cardLevel.exp - exp;
			}
		}

		public bool IsFavorite
		{
			get { return PlayerPrefsHelper.IsGadgetFavorite(this); }
			set { PlayerPrefsHelper.SetGadgetFavorite(this, value); }
		}
	}
}
