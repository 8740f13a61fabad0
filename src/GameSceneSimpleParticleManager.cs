/*
 * A MonoBehaviour whose only member is a private static slot for a shared instance.
 */
using ZenmeNia;
using UnityEngine;

public class GameSceneSimpleParticleManager : MonoBehaviour
{
	private static GameSceneSimpleParticleManager mSharedInstance;
}
