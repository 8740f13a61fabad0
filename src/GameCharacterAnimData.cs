/// <summary>
/// An animation the character plays once, by its clip name.
/// </summary>
public class GameCharacterAnimData
{
	private string animName;

	public GameCharacterAnimData(string pAnimName)
	{
		animName = pAnimName;
	}

	public string AnimName
	{
		get
		{
			return animName;
		}
	}
}
