/// <summary>
/// The sub-categories of a dress step, each shown as one UI category of the dress catalogue.
/// </summary>
public enum GameDressSubCategory
{
	hair,
	dress,
	Suit,
	bag,
	shoes,
	accessory,
	eyebrow,
	lipstick,
	lip_gloss,
	cheek,
	eyeshadow,
	eyeliner,
	eyelash,
	eyecolor,
	painting,
	roleskin,
	roledress,
	rolenose,
	roleface,
	rolechain,
	roleeye,
	rolemouth
}
