namespace Models
{
	/// <summary>
	/// What a character's level gives: the number of gadget slots under its main card.
	/// </summary>
	public class MasterData_CharacterLevel : WebModelBase
	{
		public int level { get; set; }

		public int sub_card_num { get; set; }
	}
}
