using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Unlocks an item by a rewarded video: reports whether the player earned it.
/// </summary>
public class GameUnlockItemController : MonoBehaviour
{
	public GameObject unlockEffectObjectPrefab;

	public IEnumerator ShowRewardAdsUnlockItem(Action<bool> pEndAction)
	{
		yield return StartCoroutine(TallenorAdRewardController.SharedController.PlayRewardVideo(pEndAction));
	}
}
