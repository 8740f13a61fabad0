/// <summary>
/// The kind of a scene's audio clip (GameSceneSimpleAudioData); no kind is named yet.
/// </summary>
public enum GameAudioClipType
{
}
