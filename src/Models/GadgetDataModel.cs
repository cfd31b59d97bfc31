/*
 * Holds only a gadget id and a level, and looks up the gadget's master row through the master data
 * singleton on every access. The stats interpolate between the gadget's level 1 and max level
 * values, and the skills are found by id in the passive skill table.
 */
namespace Models
{
	/// <summary>
	/// A gadget at a level.
	/// </summary>
	public class GadgetDataModel : AEntityData_Leveled
	{
		public GadgetDataModel()
		{
		}

		public GadgetDataModel(MasterData_Gadget gadget, int level)
		{
			// A null gadget stores id 0 here instead of failing.
			gadget_id = gadget != null ? gadget.gadget_id : 0;
			this.level = level;
		}

		public int gadget_id { get; set; }

		public MasterData_Gadget Gadget
		{
			// Nothing is cached, so every stat and skill getter repeats this lookup, and a change
			// to gadget_id takes effect at once.
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Gadgets.GetGadgetForGadgetId(gadget_id); }
		}

		/// <summary>
		/// The level row: exp is what this level needs to reach the next.
		/// </summary>
		public MasterData_CardLevel CardLevel
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.CardLevels.GetCardLevel(Gadget.level_type, level); }
		}

		public override int MaxLevel
		{
			get { return Gadget.max_level; }
		}

		public bool IsMaxLevel
		{
			// A level above MaxLevel also counts as max.
			get { return level >= MaxLevel; }
		}

		public override int hp
		{
			get { return LevelStat(Gadget.hp, Gadget.max_hp); }
		}

		public override int sp
		{
			get { return LevelStat(Gadget.sp, Gadget.max_sp); }
		}

		public override int atk
		{
			get { return LevelStat(Gadget.atk, Gadget.max_atk); }
		}

		public override int def
		{
			get { return LevelStat(Gadget.def, Gadget.max_def); }
		}

		public MasterData_PassiveSkill PassiveSkill
		{
			get { return FindSkill(Gadget.skill_id); }
		}

		/// <summary>
		/// The skill only the main card of spec_character_id can use.
		/// </summary>
		public MasterData_PassiveSkill SpecificPassiveSkill
		{
			get { return FindSkill(Gadget.spec_skill_id); }
		}

		public bool CanUseSpecificSkill(int characterID)
		{
			// A spec_character_id of 0 or below matches no character, so passing 0 never unlocks
			// the skill.
			return Gadget.spec_character_id > 0 && Gadget.spec_character_id == characterID;
		}

		private static MasterData_PassiveSkill FindSkill(int skillID)
		{
			return MonoSingleton<WebModelData>.GetInstance.MasterData.PassiveSkills.Find((MasterData_PassiveSkill x) => x.skill_id == skillID);
		}
	}
}
