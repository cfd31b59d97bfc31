namespace Models
{
	/// <summary>
	/// A quest's objective; value1 and value2 depend on the objective type (a count, a time in
	/// seconds).
	/// </summary>
	public class MasterData_Quest_Mission : WebModelBase
	{
		public enum ObjectiveTypes
		{
			BossExtermination = 1,
			NormalExtermination = 2,
			OtherExtermination = 3,
			SafeArea = 4,
			AreaProtection = 5,
			Survive = 6,
			Protection_1 = 7,
			Protection_2 = 8,
			ItemCollection = 9
		}

		public int mission_id { get; set; }

		public string name { get; set; }

		public int objective_type { get; set; }

		public int value1 { get; set; }

		public int value2 { get; set; }

		public ObjectiveTypes ObjectiveType
		{
			get { return (ObjectiveTypes)objective_type; }
		}
	}
}
