/// <summary>
/// What the scene lock mask shows first: the lock, with the map and the mini store to choose, or
/// the scene's mini store at once.
/// </summary>
public enum GameSceneLockMaskType
{
	ShowLockFirst,
	ShowMiniStoreFirst
}
