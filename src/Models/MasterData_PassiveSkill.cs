/*
 * One passive skill row. On each read, its effects are gathered from the effect table rows that
 * share its skill_id.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_PassiveSkill : WebModelBase
	{
		public int skill_id { get; set; }

		public string skill_name { get; set; }

		public string description { get; set; }

		public List<MasterData_PassiveSkillEffect> SkillEffects
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.PassiveSkillEffects.FindAll((MasterData_PassiveSkillEffect x) => x.skill_id == skill_id); }
		}
	}
}
