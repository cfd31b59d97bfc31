/// <summary>
/// An item sold for real money through the store: its store product id.
/// </summary>
public interface IPurchasableItemModel
{
    string product_id { get; }
}
