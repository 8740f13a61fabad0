/// <summary>
/// The store's products; a locked item opens the mini store of its product.
/// </summary>
public enum GameStoreProductId
{
	Dresses
}
