/// <summary>
/// The faces the player can choose for the character.
/// </summary>
public enum GamePlayerTypes
{
	Face1,
	Face2,
	Face3,
	Face4,
	Face5,
	Face6
}
