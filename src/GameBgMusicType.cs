/// <summary>
/// The background music of a group of scenes (GameData.BgMusicResourceName).
/// </summary>
public enum GameBgMusicType
{
	CoverAndMap,
	DressupAndMakeup,
	Spa,
	PhotoAndRole,
	Dance_Entrance,
	Dance_Music,
	Dance_Finished
}
