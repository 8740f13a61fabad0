using System;
using UnityEngine;

/// <summary>
/// The mask over a locked scene: it offers the way back to the map and the scene's mini store, and
/// reports which one ended it.
/// </summary>
public class GameSceneLockMask : MonoBehaviour
{
	public event Action<GameButtonId> onSceneLockMaskProcessFinished;

	private GameSceneId mOwenerSceneId;
	private bool mSceneLockMaskIsProcessing = true;

	public GameSceneId OwenerSceneId
	{
		get { return mOwenerSceneId; }
		set { mOwenerSceneId = value; }
	}

	public bool SceneLockMaskIsProcessing
	{
		get { return mSceneLockMaskIsProcessing; }
	}

	// 返回按钮与地图按钮相同
	public void ProcessBackEvent()
	{
		Finish(GameButtonId.Common_Map);
	}

	private void Finish(GameButtonId pButtonId)
	{
		mSceneLockMaskIsProcessing = false;
		if (onSceneLockMaskProcessFinished != null) {
			onSceneLockMaskProcessFinished(pButtonId);
		}
		Destroy(gameObject);
	}
}
