/*
 * Fills a card-box extension shop entry with the shop description and a localized condition text
 * formatted with the required consume count.
 */
using UnityEngine;
using Models;
using UnityEngine.UI;

public class UICardBoxExtensionEntry : UIEntry<Shop_Model>
{
	[SerializeField] private Text discription;
	[SerializeField] private Text condition;

	public override void OnInitialize(Shop_Model model)
	{
		discription.text = model.MasterShop.description;
		condition.text = string.Format(Localization.Get("Shop_CardBoxExtension_Entry_Condition"), model.MasterShop.consume_num);
	}
}
