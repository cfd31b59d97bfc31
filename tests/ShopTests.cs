/*
 * Checks the shop's orb purchase against the in-process server. While the store answers unpaid, a
 * buy leaves both the client's and the server's counts unchanged. With
 * UnityPurchasing.TestAnswersPaid set, the same buy adds the product's 5 orbs to both.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Reads the count of item id 3 for the server's first user, the count this test expects a paid
    /// purchase to raise by 5.
    /// </summary>
    static int ServerPaidOrbs(GameBoot game)
    {
        return game.Server.State.Users[0].data.item.Find(i => i.id == 3).num;
    }

    [Fact]
    public void BuyingOrbsGetsTheUnpaidAnswerAndChangesNothingUnlessATestMakesTheStorePay()
    {
        GameBoot game = LoginTests.LogInNewPlayer();
        UserInfos user = WebModelData.GetInstance.UserInfos;
        int paid = user.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem), serverPaid = ServerPaidOrbs(game);
        DialogManager.OpenDialog_Shop();
        game.Wait();
        DialogShopController shop = DialogManager.GetInstance.ShopController;
        Assert.Contains("orb_5: 5 Orbs x5 (120)", shop.ProductsText.text);
        Assert.Equal(Localization.Get("ERROR_IAP_PURCHASING_UNAVAILABLE"), DialogManager.GetInstance.OKController.Content.text);

        shop.OnTap_Buy("orb_5");
        game.Wait();
        Assert.True(DialogManager.GetInstance.OKController.IsOpen);
        Assert.Equal(paid, user.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem));
        Assert.Equal(serverPaid, ServerPaidOrbs(game));

        // The finally resets the static flag even if the buy throws, so later tests do not meet a
        // paying store.
        UnityPurchasing.TestAnswersPaid = true;
        try
        {
            shop.OnTap_Buy("orb_5");
            game.Wait();
        }
        finally
        {
            UnityPurchasing.TestAnswersPaid = false;
        }
        Assert.Equal(paid + 5, user.GetItemCount(Models.MasterData_Item.Items.PaidPurchaseItem));
        Assert.Equal(serverPaid + 5, ServerPaidOrbs(game));
        Assert.Equal(user.GetTotalPurchaseItemCount().ToString(), shop.OrbCountText.text);
    }
}
