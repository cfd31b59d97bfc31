using UnityEngine.UI;

/// <summary>
/// The orb shop dialog: lists the store's orb packs, buys one through UIAPStore. Whoever shows orbs
/// listens to OnShopActionFinished, raised when the dialog closes after the player's shopping.
/// </summary>
public class DialogShopController : ADialog
{
    public Text ProductsText;
    public Text OrbCountText;

    public event System.Action OnShopActionFinished;

    public void OpenDialog()
    {
        Open();
        Refresh();
        UIAPStore.GetInstance.LoadProducts(Refresh);
    }

    private void Refresh()
    {
        ProductsText.text = string.Join("\n", UIAPStore.GetInstance.Products.ConvertAll(p => string.Format("{0}: {1} x{2} ({3})", p.product_id, p.name, p.num, p.price)));
        OrbCountText.text = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetTotalPurchaseItemCount().ToString();
    }

    public void OnTap_Buy(string productID)
    {
        UIAPStore.GetInstance.OnPurchaseFinished -= Refresh;
        UIAPStore.GetInstance.OnPurchaseFinished += Refresh;
        UIAPStore.GetInstance.Buy(productID);
    }

    public override void Close()
    {
        base.Close();
        if (OnShopActionFinished != null)
        {
            OnShopActionFinished();
        }
    }
}
