namespace Models
{
	/// <summary>
	/// An orb pack sold through the store (purchase/list): its product id, name, orbs given and price.
	/// </summary>
	public class PurchaseItemModel : WebModelBase, IPurchasableItemModel
	{
		public string product_id { get; set; }

		public string name { get; set; }

		public int num { get; set; }

		public int price { get; set; }
	}
}
