/*
 * Builds a card's battle stats: the Natural_ stats come from LevelStat on the card's base and max
 * values, and hp, sp, atk and def pass them through WithBonus. Card is resolved from card_id on
 * every read; gadgets and character level come from the constructors or
 * SetGadgetsAndCharacterBonus.
 */
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// A card at a level, with the stats of its character: gadgets add their stats and each
	/// character level above 1 adds 5 %.
	/// </summary>
	public class PlayerCharacterModel : AEntityData_Leveled
	{
		/// <summary>
		/// The default of 1 makes the multiplier exactly 100, so no character bonus.
		/// </summary>
		private int characterLevel = 1;

		private List<UserGadget> gadgets = new List<UserGadget>();

		public PlayerCharacterModel()
		{
		}

		public PlayerCharacterModel(MasterData_Card card, int level, int characterLevel, int luck = 0)
		{
			card_id = card != null ? card.card_id : 0;
			this.level = level;
			this.characterLevel = characterLevel;
			this.luck = luck;
		}

		/// <summary>
		/// Copies card, levels and luck but not gadgets; callers set those again with
		/// SetGadgetsAndCharacterBonus.
		/// </summary>
		public PlayerCharacterModel(PlayerCharacterModel other) : this(other.Card, other.level, other.characterLevel, other.luck)
		{
		}

		public int card_id { get; set; }

		public int luck { get; set; }

		public MasterData_Card Card
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Cards.GetCardForCardId(card_id); }
		}

		public ApiConstants.CardElements Element
		{
			get { return Card.Element; }
		}

		public List<MasterData_PassiveSkill> PassiveSkills
		{
			get { return Card.PassiveSkills; }
		}

		public override int MaxLevel
		{
			get { return Card.max_level; }
		}

		public int Natural_HP
		{
			get { return LevelStat(Card.hp, Card.max_hp); }
		}

		public int Natural_SP
		{
			get { return LevelStat(Card.sp, Card.max_sp); }
		}

		public int Natural_ATK
		{
			get { return LevelStat(Card.atk, Card.max_atk); }
		}

		public int Natural_DEF
		{
			get { return LevelStat(Card.def, Card.max_def); }
		}

		public override int hp
		{
			get { return WithBonus(Natural_HP, (UserGadget x) => x.hp); }
		}

		public override int sp
		{
			get { return WithBonus(Natural_SP, (UserGadget x) => x.sp); }
		}

		public override int atk
		{
			get { return WithBonus(Natural_ATK, (UserGadget x) => x.atk); }
		}

		public override int def
		{
			get { return WithBonus(Natural_DEF, (UserGadget x) => x.def); }
		}

		public void SetGadgetsAndCharacterBonus(List<UserGadget> gadgets, int characterLevel)
		{
			// A null list becomes empty so WithBonus can loop; the given list itself is kept.
			this.gadgets = gadgets != null ? gadgets : new List<UserGadget>();
			this.characterLevel = characterLevel;
		}

		private int WithBonus(int natural, System.Func<UserGadget, int> gadgetStat)
		{
			// Integer math truncates: natural 99 at character level 2 gives 99 * 105 / 100 = 103;
			// gadget stats are added afterwards and are not scaled.
			int result = natural * (100 + 5 * (characterLevel - 1)) / 100;
			foreach (UserGadget gadget in gadgets)
			{
				// Null entries, such as empty gadget slots, add nothing.
				if (gadget != null)
				{
					result += gadgetStat(gadget);
				}
			}
			return result;
		}
	}
}
