namespace Models
{
	public class MasterData_LoginBonuses : MasterDataTable<MasterData_LoginBonus>
	{
		/// <summary>
		/// 0 when the bonus is unknown.
		/// </summary>
		public int GetEventIDFromBonusID(int bonusID)
		{
			MasterData_LoginBonus bonus = Find((MasterData_LoginBonus x) => x.bonus_id == bonusID);
			return bonus != null ? bonus.event_id : 0;
		}
	}
}
