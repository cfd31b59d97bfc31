namespace Models
{
	public class MasterData_CardLevels : MasterDataTable<MasterData_CardLevel>
	{
		public MasterData_CardLevel GetCardLevel(int levelType, int level)
		{
			return Find((MasterData_CardLevel x) => x.level_type == levelType && x.level == level);
		}

		/// <summary>
		/// The level reached from level with exp gathered toward the next one. For example, with
		/// 100 exp per level, level 3 with 250 exp gives level 5.
		/// </summary>
		public int GetLevelForExpAndType(int levelType, int level, int exp)
		{
			MasterData_CardLevel cardLevel = GetCardLevel(levelType, level);
			while (cardLevel != null && cardLevel.exp > 0 && exp >= cardLevel.exp)
			{
				exp -= cardLevel.exp;
				level++;
				cardLevel = GetCardLevel(levelType, level);
			}
			return level;
		}
	}
}
