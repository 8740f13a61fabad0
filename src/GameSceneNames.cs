/// <summary>
/// The scenes whose score GameScoreManager keeps (the scene_name of scoreconfig).
/// </summary>
public enum GameSceneNames
{
	None,
	DressUp,
	MakeUp,
	SPA
}
