using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Plays a character's idle animations on its Animation: the pose loops, and every
	/// idleInterval seconds one of the others plays once.
	/// </summary>
	public class TallenorRoleIdleAnimationPlayer : MonoBehaviour
	{
		private TallenorRoleIdleAnimPlayerData mAnimDatas;
		private bool mIsPlaying;
		private float mNextIdleTime;

		public TallenorRoleIdleAnimPlayerData AnimDatas
		{
			get { return mAnimDatas; }
		}

		public bool IsPlaying
		{
			get { return mIsPlaying; }
		}

		/// <summary>
		/// Takes the animation set; pPlayNow starts its pose at once, and pIsSpecial plays one of
		/// the others first.
		/// </summary>
		public void UpdateAnimationDatas(TallenorRoleIdleAnimPlayerData pAnimDatas, bool pPlayNow, bool pIsSpecial)
		{
			mAnimDatas = pAnimDatas;
			if (pPlayNow) {
				mIsPlaying = true;
				PlayAnim(pIsSpecial && pAnimDatas.animNames.Length > 1 ? pAnimDatas.animNames[1] : pAnimDatas.animNames[0]);
			}
		}

		/// <summary>
		/// Starts the animation set again from its pose, or, with pIsSpecial, from one of the others.
		/// </summary>
		public void SwitchAnimation(bool pIsSpecial)
		{
			if (mAnimDatas != null) {
				UpdateAnimationDatas(mAnimDatas, true, pIsSpecial);
			}
		}

		public void StopAnimation()
		{
			mIsPlaying = false;
			Animation anim = GetComponent<Animation>();
			if (anim != null) {
				anim.Stop();
			}
		}

		private void PlayAnim(string pAnimName)
		{
			mNextIdleTime = Time.time + (mAnimDatas != null ? mAnimDatas.idleInterval : 0f);
			Animation anim = GetComponent<Animation>();
			if (anim != null && !string.IsNullOrEmpty(pAnimName)) {
				anim.CrossFade(pAnimName);
			}
		}

		private void Update()
		{
			if (!mIsPlaying || mAnimDatas == null || mAnimDatas.animNames.Length == 0) {
				return;
			}
			Animation anim = GetComponent<Animation>();
			if (anim != null && anim.isPlaying) {
				return;
			}
			if (mAnimDatas.animNames.Length > 1 && Time.time >= mNextIdleTime) {
				PlayAnim(mAnimDatas.animNames[Random.Range(1, mAnimDatas.animNames.Length)]);
			}
			else if (anim != null) {
				anim.CrossFade(mAnimDatas.animNames[0]);
			}
		}
	}
}
