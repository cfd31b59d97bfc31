/*
 * One effect of a passive skill, made of an effect type code and its value.
 */
namespace Models
{
	public class MasterData_PassiveSkillEffect : WebModelBase
	{
		public int skill_id { get; set; }

		public int effect_type { get; set; }

		public float effect_value { get; set; }

		public int EffectType
		{
			get { return effect_type; }
		}
	}
}
