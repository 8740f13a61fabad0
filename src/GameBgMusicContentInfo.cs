/// <summary>
/// Holds a background music track's name and its playback volume, both fixed at construction; the
/// volume defaults to 0.7 when not given.
/// </summary>
public class GameBgMusicContentInfo
{
	private string mBgMusicName;
	private float mBgMusicVolum = 0.7f;

	public GameBgMusicContentInfo(string pBgMusicName, float pBgMusicVolum = 0.7f)
	{
		mBgMusicName = pBgMusicName;
		mBgMusicVolum = pBgMusicVolum;
	}

	public string BgMusicName
	{
		get
		{
			return mBgMusicName;
		}
	}

	public float BgMusicVolum
	{
		get
		{
			return mBgMusicVolum;
		}
	}
}
