/// <summary>
/// A character's animation, by its clip's name (GameData's dance entrance data).
/// </summary>
public class GameCharacterAnimData
{
	public string AnimName;

	public GameCharacterAnimData(string pAnimName)
	{
		AnimName = pAnimName;
	}
}
