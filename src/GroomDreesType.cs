/// <summary>
/// The groom's outfits; GameData's groom data is kept by them.
/// </summary>
public enum GroomDreesType
{
	Groom_Default,
	Groom1,
	Groom2
}
