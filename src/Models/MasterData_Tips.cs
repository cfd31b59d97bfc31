namespace Models
{
	public class MasterData_Tips : MasterDataTable<MasterData_Tip>
	{
		/// <summary>
		/// Null when there are no tips.
		/// </summary>
		public MasterData_Tip GetRandomTips()
		{
			if (Rows.Count == 0)
			{
				return null;
			}
			return Rows[UnityEngine.Random.Range(0, Rows.Count)];
		}
	}
}
