namespace Models
{
	/// <summary>
	/// A shop offer as the shop lists show it.
	/// </summary>
	public class Shop_Model : WebModelBase
	{
		public int shopID { get; set; }

		public MasterData_Shop MasterShop
		{
			get { return MonoSingleton<WebModelData>.GetInstance.MasterData.Shops.Find((MasterData_Shop x) => x.shop_id == shopID); }
		}
	}
}
