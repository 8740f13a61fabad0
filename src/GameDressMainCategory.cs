/// <summary>
/// The steps of a dress scene; each groups sub-categories (GameData.DressUISubCategoryInfos).
/// </summary>
public enum GameDressMainCategory
{
	Hair,
	Clothes,
	Bag,
	Accessory,
	Role,
	PonyHair,
	PonyClothes,
	BunnyHat,
	BunnyClothes,
	PuppyHat,
	PuppyClothes,
	KittyHat,
	KittyClothes,
	Makeup
}
