namespace Models
{
	/// <summary>
	/// One battle map of a quest, in sort order; map_id is the map's scene name.
	/// </summary>
	public class MasterData_MapGroup : WebModelBase
	{
		public int map_group_id { get; set; }

		public int sort { get; set; }

		public string map_id { get; set; }

		public int normal_bgm_id { get; set; }
	}
}
