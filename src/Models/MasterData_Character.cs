/*
 * One character row, with its portrait path built from character_id; for example, character 3
 * gives Textures/Portrait/chara_3.
 */
namespace Models
{
	public class MasterData_Character : WebModelBase
	{
		public int character_id { get; set; }

		public string name { get; set; }

		public int default_model_id { get; set; }

		public string PortraitPath
		{
			get { return string.Format("Textures/Portrait/chara_{0}", character_id); }
		}
	}
}
