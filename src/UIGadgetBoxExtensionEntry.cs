using Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one gadget-box extension offer and what it consumes.
/// </summary>
public class UIGadgetBoxExtensionEntry : UIEntry<Shop_Model>
{
	[SerializeField] private Text discription;
	[SerializeField] private Text condition;

	public override void OnInitialize(Shop_Model model)
	{
		discription.text = model.MasterShop.description;
		condition.text = string.Format(Localization.Get("Shop_GadgetBoxExtension_Entry_Condition"), model.MasterShop.consume_num);
	}
}
