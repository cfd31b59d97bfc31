namespace Models
{
	/// <summary>
	/// One setting: key is a MasterData_Configs.ConfigKeys name.
	/// </summary>
	public class MasterData_Config : WebModelBase
	{
		public string key { get; set; }

		public string value { get; set; }
	}
}
