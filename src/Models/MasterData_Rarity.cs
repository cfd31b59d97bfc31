/*
 * A rarity row: a rarity_id paired with its star_num.
 */
namespace Models
{
	public class MasterData_Rarity : WebModelBase
	{
		public int rarity_id { get; set; }

		public int star_num { get; set; }
	}
}
