namespace Models
{
	/// <summary>
	/// A card or gadget at a level, with the stats it has there.
	/// </summary>
	public abstract class AEntityData_Leveled : WebModelBase
	{
		public int level { get; set; }

		public abstract int MaxLevel { get; }

		public abstract int hp { get; }

		public abstract int sp { get; }

		public abstract int atk { get; }

		public abstract int def { get; }

		/// <summary>
		/// A stat from its level 1 and max level values. For example 100 and 300 with max level 11
		/// give 200 at level 6.
		/// </summary>
		protected int LevelStat(int min, int max)
		{
			if (MaxLevel <= 1)
			{
				return min;
			}
			int clamped = UnityEngine.Mathf.Clamp(level, 1, MaxLevel);
			return min + (max - min) * (clamped - 1) / (MaxLevel - 1);
		}
	}
}
