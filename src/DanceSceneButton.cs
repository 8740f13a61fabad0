using UnityEngine;

/// <summary>
/// A dance button: the dance shows it BeatDelay seconds before its beat, and it takes its taps
/// until missDelay after the beat. The tap that completes it scores by how near the beat it comes:
/// 50 (perfect), 30 (cool), else 10 (good); a button not completed in time scores 0, a miss.
/// Either way it reports through sendScore and removes itself.
/// </summary>
public class DanceSceneButton : MonoBehaviour
{
	public delegate void DanceScoreHandler(int pScore, bool pCanClick);
	public static event DanceScoreHandler sendScore;

	public const float BeatDelay = 1f;
	public float perfectRange = 0.15f;
	public float coolRange = 0.35f;
	public float missDelay = 0.5f;

	private int mTapsNeeded;
	private int mTaps;
	private float mBeatTime;
	private bool mCanClick;
	private bool mIsFinished;

	protected void StartBeat(int pTapsNeeded)
	{
		mTapsNeeded = pTapsNeeded;
		mTaps = 0;
		mBeatTime = Time.time + BeatDelay;
		mIsFinished = false;
	}

	protected void PlaceButton(float pX, float pY, bool pCanClick)
	{
		transform.localPosition = new Vector3(pX, pY, 0f);
		mCanClick = pCanClick;
	}

	void OnClick()
	{
		if (mIsFinished || !mCanClick || ++mTaps < mTapsNeeded) {
			return;
		}
		float offset = Mathf.Abs(Time.time - mBeatTime);
		Finish(offset <= perfectRange ? 50 : (offset <= coolRange ? 30 : 10));
	}

	void Update()
	{
		if (!mIsFinished && Time.time > mBeatTime + missDelay) {
			Finish(0);
		}
	}

	private void Finish(int pScore)
	{
		mIsFinished = true;
		if (sendScore != null) {
			sendScore(pScore, mCanClick);
		}
		Destroy(gameObject);
	}
}
