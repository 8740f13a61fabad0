namespace RenreRia.SceneManagement
{
	/// <summary>
	/// Where a scene manager is in its life.
	/// </summary>
	public enum SceneStatus
	{
		SceneNone = 0,
		SceneInit,
		ScenePlay,
		SceneExit,
		SceneEnded
	}
}
