/*
 * A read-only audio cue: a clip name, a delay that defaults to zero, and a clip type that only the
 * second constructor sets.
 */
using UnityEngine;

public class GameSceneSimpleAudioData
{
	private string targetAudioName;

	private float targetAudioDelay;

	private GameAudioClipType targetAudioType;

	/// <summary>
	/// This constructor leaves targetAudioType at the enum's default, so TargetAudioType then
	/// returns whichever member has the value zero.
	/// </summary>
	public GameSceneSimpleAudioData(string pTargetAudioName, float pTargetAudioDelay = 0f)
	{
		targetAudioName = pTargetAudioName;
		targetAudioDelay = pTargetAudioDelay;
	}

	public GameSceneSimpleAudioData(GameAudioClipType pTargetAudioType, string pTargetAudioName, float pTargetAudioDelay = 0f)
	{
		targetAudioType = pTargetAudioType;
		targetAudioName = pTargetAudioName;
		targetAudioDelay = pTargetAudioDelay;
	}

	public string TargetAudioName
	{
		get
		{
			return targetAudioName;
		}
	}

	public float TargetAudioDelay
	{
		get
		{
			return targetAudioDelay;
		}
	}

	public GameAudioClipType TargetAudioType
	{
		get
		{
			return targetAudioType;
		}
	}
}
