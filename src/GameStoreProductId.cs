/// <summary>
/// The store's products (GameStoreController's product table); a mini store shows one of them.
/// </summary>
public enum GameStoreProductId
{
	FullVersion,
	Dresses,
	Pets,
	SeniorDress,
	Spa,
	Photo,
	Dance,
	RemoveAds
}
