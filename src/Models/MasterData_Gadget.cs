/*
 * Describes one gadget row. Rarity comes from the rarity table, and texture paths are built from
 * gadget_id and rarity_id. The obtained and new flags are kept through PlayerPrefsHelper, not in
 * the row.
 */
namespace Models
{
	public class MasterData_Gadget : WebModelBase
	{
		public int gadget_id { get; set; }

		public string gadget_name { get; set; }

		public int rarity_id { get; set; }

		public int level_type { get; set; }

		public int max_level { get; set; }

		/// <summary>
		/// The character whose main card unlocks spec_skill_id; 0 for none.
		/// </summary>
		public int spec_character_id { get; set; }

		public int skill_id { get; set; }

		public int spec_skill_id { get; set; }

		/// <summary>
		/// Stats at level 1 and at max_level, as for cards.
		/// </summary>
		public int hp { get; set; }

		public int sp { get; set; }

		public int atk { get; set; }

		public int def { get; set; }

		public int max_hp { get; set; }

		public int max_sp { get; set; }

		public int max_atk { get; set; }

		public int max_def { get; set; }

		public MasterData_Rarity Rarity
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Rarities.Find((MasterData_Rarity x) => x.rarity_id == rarity_id); }
		}

		public string IllustrationPath
		{
			get { return string.Format("Textures/Gadget/gadget_{0}", gadget_id); }
		}

		public string BGPath
		{
			// Background and foreground art are shared by rarity; for example, rarity 4 gives
			// Textures/Gadget/gadget_bg_4.
			get { return string.Format("Textures/Gadget/gadget_bg_{0}", rarity_id); }
		}

		public string FGPath
		{
			get { return string.Format("Textures/Gadget/gadget_fg_{0}", rarity_id); }
		}

		public bool IsObtained
		{
			get { return PlayerPrefsHelper.IsGadgetObtained(this); }
			set
			{
				// Only true is recorded; setting false leaves the stored flag unchanged.
				if (value)
				{
					PlayerPrefsHelper.SetGadgetObtained(this);
				}
			}
		}

		public bool IsNew
		{
			get { return PlayerPrefsHelper.IsGadgetNew(this); }
			set
			{
				// Only false is recorded, which clears the new mark; setting true does nothing.
				if (!value)
				{
					PlayerPrefsHelper.SetGadgetNotNew(this);
				}
			}
		}
	}
}
