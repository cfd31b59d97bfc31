/*
 * Fills one gacha price button: looks up the item the price consumes, then sets its icon, a single
 * or multi draw badge, the cost number and a paid or free button face.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

public class MainUI_GachaButtonEntry : UIEntry<MasterData_GachaPrice>
{
    [SerializeField] public Sprite FreeGachaSprite;
    [SerializeField] public Sprite PayGachaSprite;
    [SerializeField] public Sprite SingleGachaSprite;
    [SerializeField] public Sprite MultiGachaSprite;

    [SerializeField] public Button Button;
    [SerializeField] public Image GachaTypeImage;
    [SerializeField] public Image ItemIcon;
    [SerializeField] public Text ValueText;

    public MasterData_GachaPrice GachaPrice { get; private set; }

    public override void OnInitialize(MasterData_GachaPrice model)
    {
        MasterData_Item itemData = WebModelData.GetInstance.MasterData.Items.GetItemForItemID(model.ConsumeItem);
        // If the item is unknown nothing is assigned, so the widgets keep their previous sprites
        // and text.
        if (itemData != null)
        {
            ItemIcon.sprite = CommonRessourceHolder.GetInstance.GetIconForItemType(itemData.Item);
            // A draw count of exactly 1 gets the single badge; 10, or any other count, gets the
            // multi badge.
            GachaTypeImage.sprite = (model.draw_count == 1 ? SingleGachaSprite : MultiGachaSprite);
            ValueText.text = model.consume_num.ToString();

            if (itemData.Item == MasterData_Item.Items.PaidPurchaseItem || itemData.Item == MasterData_Item.Items.FreePurchaseItem)
            {
                Button.image.sprite = PayGachaSprite;
            }
            else
            {
                Button.image.sprite = FreeGachaSprite;
            }
        }
    }
}
