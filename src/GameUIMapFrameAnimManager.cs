/*
 * Plays a looping sprite-name frame animation whose settings are copied from the inspector mm
 * fields into the base animation before it starts. Each instance begins at a random point in time.
 */
using UnityEngine;

//地图特效帧动画管理类
public class GameUIMapFrameAnimManager : UISpriteAnimation 
{
	public float mmDeltaInvertal;

	public int mmFPS = 30;

	public string mmPrefix = string.Empty;

	public bool mmLoop = true;

	public bool mmSnap = true;

	protected override void Start()
	{
		mFPS = mmFPS;
		
		mPrefix = mmPrefix;
		
		mLoop = mmLoop;
		
		mSnap = mmSnap;

		// A random starting delta between 0 and mmDeltaInvertal staggers instances that share an
		// animation.
		mDelta = Random.Range(0.0f,mmDeltaInvertal);

		base.Start();
	}
	
	protected override void Update ()
	{
		if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0)
		{
			mDelta += Time.deltaTime;
			
			float rate = 1f / mFPS;
			
			if (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;

				// At the end the index wraps to 0; without looping, mActive turns false and frame
				// 0 is not shown again.
				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					mActive = mLoop;
				}
				
				if (mActive)
				{
					mSprite.spriteName = mSpriteNames[mIndex];
					
					if (mSnap) mSprite.MakePixelPerfect();
				}
			}
		}
	}
}
