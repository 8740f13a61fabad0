/*
 * Moves a piece of UI through four states with Appear and Disappear. A call that changes direction
 * stops the running coroutine and starts PlayTransition. PlayTransition runs the given coroutine
 * function if there is one, else plays the named clip on this object's Animation and waits its
 * length, else waits transitionTime. At the end OnAppeared or OnDisappeared sets the final state
 * and raises its callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// Shows and hides a piece of UI with a transition: its own coroutine when one is given, else its
	/// appear or disappear clip, else a plain wait of transitionTime. It starts hidden.
	/// </summary>
	public class TallenorUITransitionPlayer : MonoBehaviour
	{
		public string appearAnimationName = "appear";
		public string disappearAnimationClip = "disappear";
		public float transitionTime = 0.3f;

		public Action<TallenorUITransitionPlayer> onUIAppeared;
		public Action<TallenorUITransitionPlayer> onUIDisappeared;

		public Func<float, Action, IEnumerator> appearCoroutneFunc;
		public Func<float, Action, IEnumerator> disappearCoroutneFunc;

		private enum TransitionStatus
		{
			Hided,
			Appearing,
			Showed,
			Disappearing
		}

		private TransitionStatus mStatus = TransitionStatus.Hided;

		public bool IsShowed
		{
			get { return mStatus == TransitionStatus.Showed; }
		}

		public bool IsHided
		{
			get { return mStatus == TransitionStatus.Hided; }
		}

		public void Appear()
		{
			// A repeat call while appearing or already shown does nothing, so a running transition
			// is not restarted.
			if (mStatus == TransitionStatus.Showed || mStatus == TransitionStatus.Appearing) {
				return;
			}
			mStatus = TransitionStatus.Appearing;
			// Stops a disappear still in progress, so its end action never runs to overwrite the
			// new state.
			StopAllCoroutines();
			StartCoroutine(PlayTransition(appearCoroutneFunc, appearAnimationName, OnAppeared));
		}

		public void Disappear()
		{
			if (mStatus == TransitionStatus.Hided || mStatus == TransitionStatus.Disappearing) {
				return;
			}
			mStatus = TransitionStatus.Disappearing;
			StopAllCoroutines();
			StartCoroutine(PlayTransition(disappearCoroutneFunc, disappearAnimationClip, OnDisappeared));
		}

		private IEnumerator PlayTransition(Func<float, Action, IEnumerator> pFunc, string pAnimationName, Action pEndAction)
		{
			bool ended = false;
			// The flag lets the coroutine function call end itself; the later call after the
			// coroutine finishes then does nothing, so the end action runs once.
			Action end = delegate() {
				if (!ended) {
					ended = true;
					pEndAction();
				}
			};
			if (pFunc != null) {
				yield return StartCoroutine(pFunc(0f, end));
			}
			else {
				Animation anim = GetComponent<Animation>();
				if (anim != null && !string.IsNullOrEmpty(pAnimationName)) {
					anim.Play(pAnimationName);
					yield return new WaitForSeconds(anim[pAnimationName].length);
				}
				else {
					yield return new WaitForSeconds(transitionTime);
				}
			}
			end();
		}

		private void OnAppeared()
		{
			mStatus = TransitionStatus.Showed;
			if (onUIAppeared != null) {
				onUIAppeared(this);
			}
		}

		private void OnDisappeared()
		{
			mStatus = TransitionStatus.Hided;
			if (onUIDisappeared != null) {
				onUIDisappeared(this);
			}
		}
	}
}
