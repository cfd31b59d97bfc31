/*
 * Looks up one character row by character_id, returning null when none matches.
 */
namespace Models
{
	public class MasterData_Characters : MasterDataTable<MasterData_Character>
	{
		public MasterData_Character GetCharacterForCharacterID(int characterID)
		{
			return Find((MasterData_Character x) => x.character_id == characterID);
		}
	}
}
