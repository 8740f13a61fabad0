using UnityEngine;
using System;
using System.Collections;
using RenreRia.GlobalCommon;

/// <summary>
/// Sits on a locked item's icon: plays a rewarded video to unlock the item and, when it is earned,
/// shows the unlock effect over the icon.
/// </summary>
[AddComponentMenu("Game/Global/Unlock Item Controller")]
public class GameUnlockItemController : MonoBehaviour
{
	#region 游戏设定-可配置参数
	// 解锁特效
	public GameObject unlockEffectObjectPrefab;
	// 解锁特效显示的时间
	public float unlockEffectTime = 1.5f;
	#endregion

	// 播放奖励视频，看完后显示解锁特效，并回报是否解锁
	// 已有视频在播放时，与TallenorAdRewardController.PlayRewardVideo一样立即结束，不回报
	public IEnumerator ShowRewardAdsUnlockItem(Action<bool> pEndAction)
	{
		return TallenorAdRewardController.SharedController.PlayRewardVideo(delegate (bool pResult) {
			if (pResult && unlockEffectObjectPrefab != null) {
				GameObject effect = TallenorGlobalDefs.AddChild(gameObject, unlockEffectObjectPrefab);
				Destroy(effect, unlockEffectTime);
			}
			if (pEndAction != null) {
				pEndAction(pResult);
			}
		});
	}
}
