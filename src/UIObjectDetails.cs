/*
 * Fills a details panel for a leveled entity, either a gadget or a player character. Initialize
 * stores the model, and Refresh writes its level and stats into whichever Text fields are
 * assigned, along with the name, rarity stars, luck icon, element colour and the embedded generic
 * entry. The character overload can add passive-effect bonuses to the displayed stats.
 * ChangeParameterTextColor then uses those bonuses when comparing against a base model. Clear
 * resets the model, the bonuses and the labels.
 */
using Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIObjectDetails : MonoBehaviour
{
	public UIGenericEntry Entry;

	public Text Name;

	public Text Alias;

	public Text Level;

	public Text LabelLevel;

	public Text MaxLevel;

	public Text HP;

	public Text ATK;

	public Text DEF;

	public Text SP;

	public LuckIcon Luck;

	public Image ElementFrame;

	public List<GameObject> RarityStars = new List<GameObject>();

	/// <summary>
	/// Passive-effect bonuses currently added to the shown stats. They stay zero unless the
	/// character overload was called with usePassiveParameters.
	/// </summary>
	private int passiveBonusHP;

	private int passiveBonusSP;

	private int passiveBonusATK;

	private int passiveBonusDEF;

	public AEntityData_Leveled CurrentDataModel
	{
		get;
		private set;
	}

	/// <summary>
	/// Activates the stars whose index is below rarityNum. With five stars and rarity 3, stars 0–2
	/// show and stars 3–4 hide.
	/// </summary>
	private void setRarity(int rarityNum)
	{
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive(i < rarityNum);
		}
	}

	private void setString(Text text, string value)
	{
		if (text != null)
		{
			text.text = value;
		}
	}

	private void setTextColor(Text text, Color color)
	{
		if (text != null)
		{
			text.color = color;
		}
	}

	public void Refresh()
	{
		Refresh(1);
	}

	public void Refresh(int luck)
	{
		// Requires CurrentDataModel to be set by Initialize first.
		setString(Level, CurrentDataModel.level.ToString());
		setString(LabelLevel, $"lv. {CurrentDataModel.level}");
		setString(MaxLevel, $"/{CurrentDataModel.MaxLevel}");
		setString(HP, CurrentDataModel.hp.ToString());
		setString(ATK, CurrentDataModel.atk.ToString());
		setString(DEF, CurrentDataModel.def.ToString());
		setString(SP, CurrentDataModel.sp.ToString());
		// Other AEntityData_Leveled subtypes only get the level and stat texts above.
		if (CurrentDataModel is GadgetDataModel)
		{
			GadgetDataModel gadgetDataModel = CurrentDataModel as GadgetDataModel;
			if (Entry != null)
			{
				Entry.Initialize(gadgetDataModel);
			}
			setString(Name, gadgetDataModel.Gadget.gadget_name);
			setString(Alias, string.Empty);
			if (Luck != null)
			{
				Luck.Clear();
			}
			setRarity(gadgetDataModel.Gadget.Rarity.star_num);
			if (ElementFrame != null)
			{
				// Gadgets have no element, so the frame takes the colour of the None element.
				ElementFrame.color = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetColorForElement(ApiConstants.CardElements.None);
			}
		}
		if (CurrentDataModel is PlayerCharacterModel)
		{
			PlayerCharacterModel playerCharacterModel = CurrentDataModel as PlayerCharacterModel;
			if (Entry != null)
			{
				Entry.Initialize(playerCharacterModel);
			}
			setString(Name, playerCharacterModel.Card.card_name);
			setString(Alias, playerCharacterModel.Card.card_alias);
			if (Luck != null)
			{
				Luck.Create(playerCharacterModel);
			}
			setRarity(playerCharacterModel.Card.Rarity.star_num);
			if (ElementFrame != null)
			{
				ElementFrame.color = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetColorForElement(playerCharacterModel.Element);
			}
		}
	}

	public virtual void Initialize(AEntityData_Leveled dataModel, int luck)
	{
		passiveBonusHP = 0;
		passiveBonusSP = 0;
		passiveBonusATK = 0;
		passiveBonusDEF = 0;
		// Passing the same model reference again skips Refresh, but the bonuses above have still
		// been zeroed.
		if (dataModel != CurrentDataModel)
		{
			CurrentDataModel = dataModel;
			Refresh(luck);
		}
	}

	public virtual void Initialize(PlayerCharacterModel characterModel, bool usePassiveParameters = false)
	{
		Initialize(characterModel, characterModel.luck);
		if (!usePassiveParameters)
		{
			return;
		}
		APassiveEffect.ParametersBonus bonus = APassiveEffect.GetParametersBonus(characterModel);
		// Each bonus is the flat bonus plus the factor applied to the base value already raised by
		// that flat bonus, rounded. For example, hp 1000, bonus_HP 100 and factor_HP 0.1 give 100
		// + round(110) = 210, shown as 1210.
		passiveBonusHP = bonus.bonus_HP + Mathf.RoundToInt(bonus.factor_HP * (CurrentDataModel.hp + bonus.bonus_HP));
		setString(HP, (CurrentDataModel.hp + passiveBonusHP).ToString());
		passiveBonusSP = bonus.bonus_SP + Mathf.RoundToInt(bonus.factor_SP * (CurrentDataModel.sp + bonus.bonus_SP));
		setString(SP, (CurrentDataModel.sp + passiveBonusSP).ToString());
		passiveBonusATK = bonus.bonus_ATK + Mathf.RoundToInt(bonus.factor_ATK * (CurrentDataModel.atk + bonus.bonus_ATK));
		setString(ATK, (CurrentDataModel.atk + passiveBonusATK).ToString());
		passiveBonusDEF = bonus.bonus_DEF + Mathf.RoundToInt(bonus.factor_DEF * (CurrentDataModel.def + bonus.bonus_DEF));
		setString(DEF, (CurrentDataModel.def + passiveBonusDEF).ToString());
	}

	public virtual void Initialize(GadgetDataModel gadget)
	{
		Initialize(gadget, 0);
	}

	public void Clear()
	{
		CurrentDataModel = null;
		passiveBonusHP = 0;
		passiveBonusSP = 0;
		passiveBonusATK = 0;
		passiveBonusDEF = 0;
		if (Name != null)
		{
			setString(Name, string.Empty);
		}
		if (Alias != null)
		{
			setString(Alias, string.Empty);
		}
		if (Level != null)
		{
			setString(Level, string.Empty);
		}
		if (LabelLevel != null)
		{
			setString(LabelLevel, string.Empty);
		}
		if (HP != null)
		{
			setString(HP, string.Empty);
		}
		if (ATK != null)
		{
			setString(ATK, string.Empty);
		}
		if (DEF != null)
		{
			setString(DEF, string.Empty);
		}
		if (SP != null)
		{
			setString(SP, string.Empty);
		}
		if (Luck != null)
		{
			Luck.Clear();
		}
		for (int i = 0; i < RarityStars.Count; i++)
		{
			RarityStars[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only colours the fields whose value exceeds the base and never resets the others, so call
	/// ClearTextColor before comparing again.
	/// </summary>
	public void ChangeParameterTextColor(Color change_color, PlayerCharacterModel base_data)
	{
		if (CurrentDataModel != null)
		{
			if (CurrentDataModel.MaxLevel > base_data.MaxLevel)
			{
				setTextColor(MaxLevel, change_color);
			}
			if (CurrentDataModel.hp + passiveBonusHP > base_data.hp)
			{
				setTextColor(HP, change_color);
			}
			if (CurrentDataModel.sp + passiveBonusSP > base_data.sp)
			{
				setTextColor(SP, change_color);
			}
			if (CurrentDataModel.atk + passiveBonusATK > base_data.atk)
			{
				setTextColor(ATK, change_color);
			}
			if (CurrentDataModel.def + passiveBonusDEF > base_data.def)
			{
				setTextColor(DEF, change_color);
			}
		}
	}

	/// <summary>
	/// Makes the same comparison against the IUserObject's Natural_ stats. Passive bonuses are
	/// added on this panel's side only.
	/// </summary>
	public void ChangeParameterTextColor(Color change_color, IUserObject base_data)
	{
		if (CurrentDataModel != null)
		{
			if (CurrentDataModel.MaxLevel > base_data.MaxLevel)
			{
				setTextColor(MaxLevel, change_color);
			}
			if (CurrentDataModel.hp + passiveBonusHP > base_data.Natural_HP)
			{
				setTextColor(HP, change_color);
			}
			if (CurrentDataModel.sp + passiveBonusSP > base_data.Natural_SP)
			{
				setTextColor(SP, change_color);
			}
			if (CurrentDataModel.atk + passiveBonusATK > base_data.Natural_ATK)
			{
				setTextColor(ATK, change_color);
			}
			if (CurrentDataModel.def + passiveBonusDEF > base_data.Natural_DEF)
			{
				setTextColor(DEF, change_color);
			}
		}
	}

	public void ClearTextColor()
	{
		setTextColor(MaxLevel, Color.white);
		setTextColor(HP, Color.white);
		setTextColor(SP, Color.white);
		setTextColor(ATK, Color.white);
		setTextColor(DEF, Color.white);
	}
}
