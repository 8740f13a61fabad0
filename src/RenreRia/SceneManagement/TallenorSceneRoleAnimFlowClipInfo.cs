namespace RenreRia.SceneManagement
{
	/// <summary>
	/// A clip of a role's animation flow; the dance scene only declares a list of them.
	/// </summary>
	public class TallenorSceneRoleAnimFlowClipInfo
	{
	}
}
