/*
 * Describes one card row and resolves its related data on demand. Rarity comes from the rarity
 * table, passive skills from the ids listed in skill_id, and texture paths are built from card_id.
 * Whether the card has been obtained is kept through PlayerPrefsHelper, not in the row.
 */
using System.Collections.Generic;

namespace Models
{
	public class MasterData_Card : WebModelBase
	{
		public int card_id { get; set; }

		public int character_id { get; set; }

		public string card_name { get; set; }

		public string card_alias { get; set; }

		public int rarity_id { get; set; }

		public int element_id { get; set; }

		public int level_type { get; set; }

		public int max_level { get; set; }

		public int max_luck { get; set; }

		public int pic_flg { get; set; }

		public int model_id { get; set; }

		public int voice_id { get; set; }

		/// <summary>
		/// Stats at level 1 and at max_level; levels between are interpolated.
		/// </summary>
		public int hp { get; set; }

		public int sp { get; set; }

		public int atk { get; set; }

		public int def { get; set; }

		public int max_hp { get; set; }

		public int max_sp { get; set; }

		public int max_atk { get; set; }

		public int max_def { get; set; }

		public List<int> skill_id { get; set; }

		public ApiConstants.CardElements Element
		{
			get { return (ApiConstants.CardElements)element_id; }
		}

		public MasterData_Rarity Rarity
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Rarities.Find((MasterData_Rarity x) => x.rarity_id == rarity_id); }
		}

		public string PortraitPath
		{
			// For card 12 this gives Textures/Portrait/card_12.
			get { return string.Format("Textures/Portrait/card_{0}", card_id); }
		}

		public string SkillBustPath
		{
			get { return string.Format("Textures/SkillBust/card_{0}", card_id); }
		}

		public List<MasterData_PassiveSkill> PassiveSkills
		{
			// A null skill_id gives an empty list instead of an exception, and each read rescans
			// the whole passive skill table.
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.PassiveSkills.FindAll((MasterData_PassiveSkill x) => skill_id != null && skill_id.Contains(x.skill_id)); }
		}

		public bool IsObtained
		{
			get { return PlayerPrefsHelper.IsCardObtained(this); }
			set
			{
				// Only true is recorded; setting false does nothing, so an obtained mark cannot be
				// cleared through this setter.
				if (value)
				{
					PlayerPrefsHelper.SetCardObtained(this);
				}
			}
		}
	}
}
