namespace Models
{
	/// <summary>
	/// State of the quest run being played.
	/// </summary>
	public class QuestRunData
	{
		/// <summary>
		/// True when the run resumes a saved one: the battle starts from the saved map.
		/// </summary>
		public bool ShouldExecuteInGameLoad { get; set; }
	}
}
