using UnityEngine;

/// <summary>
/// The character's face: a scene asks for a face update with ChanceFaceType and the request is
/// taken on the next frame (the faces themselves come with the role scene).
/// </summary>
public class GameFaceController : MonoBehaviour
{
	public enum PlayStatus
	{
		None,
		UpDate
	}

	private static GameFaceController mSharedController;

	private PlayStatus mPlayStatus = PlayStatus.None;

	public static GameFaceController SharedController
	{
		get { return mSharedController; }
	}

	public PlayStatus ChanceFaceType
	{
		set { mPlayStatus = value; }
	}

	void Awake()
	{
		mSharedController = this;
	}

	void Update()
	{
		if (mPlayStatus == PlayStatus.UpDate) {
			mPlayStatus = PlayStatus.None;
		}
	}
}
