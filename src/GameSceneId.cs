/// <summary>
/// The game's scenes, each loaded by its manager (GameMainController's scene table).
/// </summary>
public enum GameSceneId
{
	None = 0,
	Main,
	Map,
	Dress,
	Dress01,
	Makeup,
	Spa,
	Role,
	PetHouse,
	Photo,
	Dance,
	PlayerChoose,
	GroomDress,
	Wedding
}
