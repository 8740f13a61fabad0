using UnityEngine;

/// <summary>
/// Plays the one-off animations of a character, on its Animation.
/// </summary>
public class GameAnimPlayerController : MonoBehaviour
{
	private Animation mAnimation;

	public void InitAnimationCompoment(Transform pTarget)
	{
		mAnimation = pTarget.GetComponent<Animation>();
	}
}
