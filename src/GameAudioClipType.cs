/// <summary>
/// The kind of a scene's audio clip (GameSceneSimpleAudioData); no kind is named.
/// </summary>
public enum GameAudioClipType
{
}
