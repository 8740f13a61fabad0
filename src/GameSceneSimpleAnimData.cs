/*
 * A read-only pair of an animation name and an optional audio name; the audio name defaults to an
 * empty string when not given.
 */
using UnityEngine;

public class GameSceneSimpleAnimData
{
	private string targetAnimName;

	private string targetAudioName;

	public GameSceneSimpleAnimData(string pTargetAnimName, string pTargetAudionName = "")
	{
		targetAnimName = pTargetAnimName;
		targetAudioName = pTargetAudionName;
	}

	public string TargetAnimName
	{
		get
		{
			return targetAnimName;
		}
	}

	public string TargetAudionName
	{
		get
		{
			return targetAudioName;
		}
	}
}
