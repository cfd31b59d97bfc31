/*
 * Reads integer settings whose stored key is a ConfigKeys member name. A missing row or a value
 * that is not an integer gives defaultValue.
 */
namespace Models
{
	public class MasterData_Configs : MasterDataTable<MasterData_Config>
	{
		public enum ConfigKeys
		{
			MaxUserLevel,
			PresentTTL,
			TutorialGachaID,
			MaxFollowerNum
		}

		public int GetInt(ConfigKeys key, int defaultValue = 0)
		{
			MasterData_Config config = Find((MasterData_Config x) => x.key == key.ToString());
			int result;
			if (config != null && int.TryParse(config.value, out result))
			{
				return result;
			}
			return defaultValue;
		}
	}
}
