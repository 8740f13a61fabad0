/*
 * Runs a scene through its statuses on a coroutine. RunScene builds the scene once
 * IsSceneReadyForInitialization holds, and PlayEnd, called by the scene itself, starts ExitScene,
 * which waits for IsSceneReadyForExit. mSceneStatus is shared by all of it: Update,
 * AllowSceneTouch and PlayEnd read it. mActiveGestureTypes is shared by OnGesture and
 * AcceptGesture. MainController has to be set before the scene is ready to initialize, because the
 * element setup and SwitchSceneSound read it without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// The life of a scene: Init, then, once the scene is ready, its background, content and UI by
	/// the element types it owns, its gestures, PlayStart and PlayUpdate each frame; PlayEnd, then,
	/// once the scene is ready to exit, the cleaning in reverse, and the word to the controller.
	/// Gestures reach the Process*AfterBase hooks only while the scene allows touch and accepts them.
	/// </summary>
	public abstract class TallenorSceneManagerBase : MonoBehaviour
	{
		/// <summary>
		/// The parts of a scene that its manager builds and cleans.
		/// </summary>
		[Flags]
		public enum SceneElementType
		{
			None = 0,
			Background = 1,
			Content = 2,
			UI = 4
		}

		// The scene's UI, instantiated under the controller's UI root.
		public GameObject uiRootPrefab;
		// The scene's background object, when it has one of its own.
		public GameObject sceneBackgroundObjectPrefab;

		protected ITallenorSceneManagerController mMainController;
		protected SceneStatus mSceneStatus = SceneStatus.SceneNone;
		/// <summary>
		/// Filled by InitSceneElementTypes; Owns needs every bit of the type it is asked about.
		/// </summary>
		protected SceneElementType mOwnedSceneElementTypes = SceneElementType.None;
		protected TallenorGestureType mValidGestureTypes = TallenorGestureType.None;
		/// <summary>
		/// Key: a gesture in progress. Value: the gestures that give way while it is active. For
		/// example, Pinch mapped to [Drag] rejects drags between a pinch's Started and Ended
		/// phases.
		/// </summary>
		protected Dictionary<TallenorGestureType, TallenorGestureType[]> mInferiorityGestureMaps = new Dictionary<TallenorGestureType, TallenorGestureType[]>();

		protected Camera mMainCamera;
		protected float mBackgroundDistance;
		protected Transform mBackgroundRootTrans;
		protected Transform mContentRootTrans;
		protected Vector3 mContentRootOriginPos;
		protected Transform mUiRootTrans;

		/// <summary>
		/// Bits of continuous gestures between their Started and Ended phases, kept by OnGesture.
		/// </summary>
		private TallenorGestureType mActiveGestureTypes = TallenorGestureType.None;

		public virtual ITallenorSceneManagerController MainController
		{
			get { return mMainController; }
			set { mMainController = value; }
		}

		public SceneStatus CurrSceneStatus
		{
			get { return mSceneStatus; }
		}

		#region Life
		private void Start()
		{
			StartCoroutine(RunScene());
		}

		private IEnumerator RunScene()
		{
			// Init runs in the first frame; a level it asks for is then waited on by the loop
			// below.
			mSceneStatus = SceneStatus.SceneInit;
			Init();
			while (!IsSceneReadyForInitialization) {
				yield return null;
			}

			InitSceneElementTypes();
			if (Owns(SceneElementType.Background)) {
				InitBackgroundDistance();
				InitBackground();
			}
			if (Owns(SceneElementType.Content)) {
				InitContent();
			}
			if (Owns(SceneElementType.UI)) {
				InitUI();
			}
			// Gestures are set up after the elements, so a scene's gesture setup can rely on its
			// background, content and UI.
			InitSceneGestureTypes();
			InitSceneGestureMaps();
			RecordInitSceneInfos();
			ProcessWhenSceneInited();
			SwitchSceneSound(mMainController.MusicIsOn);

			// The status becomes ScenePlay before the handlers are added, so AllowSceneTouch
			// already holds for the first event; PlayStart runs last.
			mSceneStatus = SceneStatus.ScenePlay;
			FingerGestures.OnGestureEvent += OnGesture;
			FingerGestures.OnFingerEvent += OnFinger;
			PlayStart();
		}

		private void Update()
		{
			if (mSceneStatus == SceneStatus.ScenePlay) {
				PlayUpdate();
			}
		}

		/// <summary>
		/// Covers a scene destroyed during play without PlayEnd; removing a handler already removed
		/// by PlayEnd does nothing.
		/// </summary>
		private void OnDestroy()
		{
			FingerGestures.OnGestureEvent -= OnGesture;
			FingerGestures.OnFingerEvent -= OnFinger;
		}

		private IEnumerator ExitScene()
		{
			while (!IsSceneReadyForExit) {
				yield return null;
			}

			// Elements are cleaned in the reverse order they were built: UI, content, background;
			// Clean and ResumeInitSceneInfos come after them.
			if (Owns(SceneElementType.UI)) {
				CleanUI();
			}
			if (Owns(SceneElementType.Content)) {
				CleanContent();
			}
			if (Owns(SceneElementType.Background)) {
				CleanBackground();
			}
			Clean();
			ResumeInitSceneInfos();

			mSceneStatus = SceneStatus.SceneEnded;
			if (mMainController != null) {
				mMainController.OnSceneManagerEnded(this);
			}
		}

		/// <summary>
		/// With Background and UI owned (5): Owns(UI) gives 5 &amp; 4 = 4, true; Owns(Content)
		/// gives 5 &amp; 2 = 0, false.
		/// </summary>
		private bool Owns(SceneElementType pType)
		{
			return (mOwnedSceneElementTypes & pType) == pType;
		}

		protected virtual void Init()
		{
			mMainCamera = Camera.main;
		}

		protected virtual void Clean()
		{
		}

		// A level the scene asked for in Init loads at the end of the frame; the scene waits for it.
		protected virtual bool IsSceneReadyForInitialization
		{
			get { return !Application.isLoadingLevel; }
		}

		protected virtual bool IsSceneReadyForExit
		{
			get { return true; }
		}

		/// <summary>
		/// Owning nothing by default, a scene builds and cleans no element unless it overrides this
		/// to set the flags.
		/// </summary>
		protected virtual void InitSceneElementTypes()
		{
			mOwnedSceneElementTypes = SceneElementType.None;
		}

		protected virtual void InitBackgroundDistance()
		{
			mBackgroundDistance = 10f;
		}

		protected virtual void InitBackground()
		{
			mBackgroundRootTrans = new GameObject("Background Root").transform;
			mBackgroundRootTrans.parent = mMainController.SceneBackgroundRootTrans;
			if (mMainCamera != null) {
				// The root is placed mBackgroundDistance units along the camera's view and turned
				// as the camera is, so the background faces it.
				mBackgroundRootTrans.position = mMainCamera.transform.position + mMainCamera.transform.forward * mBackgroundDistance;
				mBackgroundRootTrans.rotation = mMainCamera.transform.rotation;
			}
		}

		protected virtual void CleanBackground()
		{
			if (mBackgroundRootTrans != null) {
				Destroy(mBackgroundRootTrans.gameObject);
				mBackgroundRootTrans = null;
			}
		}

		protected virtual void InitContent()
		{
			// The content root is the controller's own transform, so the scene records its
			// position to restore rather than destroy it.
			mContentRootTrans = mMainController.SceneRootTrans;
			if (mContentRootTrans != null) {
				mContentRootOriginPos = mContentRootTrans.position;
			}
		}

		protected virtual void CleanContent()
		{
			if (mContentRootTrans != null) {
				// Undoes the pan and zoom a scene may have applied to the shared content root.
				mContentRootTrans.position = mContentRootOriginPos;
				mContentRootTrans.localScale = Vector3.one;
			}
		}

		protected virtual void InitUI()
		{
			if (uiRootPrefab != null) {
				mUiRootTrans = TallenorGlobalDefs.AddChild(mMainController.SceneUIRootTrans.gameObject, uiRootPrefab).transform;
			}
		}

		protected virtual void CleanUI()
		{
			if (mUiRootTrans != null) {
				Destroy(mUiRootTrans.gameObject);
				mUiRootTrans = null;
			}
		}

		protected virtual void InitSceneGestureTypes()
		{
			mValidGestureTypes = TallenorGestureType.None;
		}

		protected virtual void InitSceneGestureMaps()
		{
			mInferiorityGestureMaps.Clear();
		}

		protected virtual void RecordInitSceneInfos()
		{
		}

		protected virtual void ResumeInitSceneInfos()
		{
		}

		protected virtual void ProcessWhenSceneInited()
		{
		}

		protected virtual void PlayStart()
		{
		}

		protected virtual void PlayUpdate()
		{
		}

		protected virtual void PlayEnd()
		{
			// Only a playing scene can end, so a second call does nothing.
			if (mSceneStatus != SceneStatus.ScenePlay) {
				return;
			}
			mSceneStatus = SceneStatus.SceneExit;
			// Handlers come off at once, so no touch reaches the scene while ExitScene waits.
			FingerGestures.OnGestureEvent -= OnGesture;
			FingerGestures.OnFingerEvent -= OnFinger;
			StartCoroutine(ExitScene());
		}

		/// <summary>
		/// A 5x5 UITexture under the background root, scaled by pScale so that 1 covers two and a half times
		/// the screen's height (room for a scene's content to pan and zoom over it); pPrefab, when given, is
		/// the object it is made from.
		/// </summary>
		protected UITexture GenerateBackgroundUiTexture(Vector3 pScale, int pDepth, GameObject pPrefab, string pTextureResName)
		{
			GameObject go = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, pPrefab);
			go.name = "Background";
			UITexture uiTexture = go.GetComponent<UITexture>();
			if (uiTexture == null) {
				uiTexture = go.AddComponent<UITexture>();
			}
			uiTexture.depth = pDepth;
			uiTexture.width = 5;
			uiTexture.height = 5;
			// The 5x5 widget is stretched across by the screen's aspect: on 1024x768, aspect is
			// 1.333, so pScale (1,1,1) gives a local scale of (1.333,1,1).
			float aspect = (float)Screen.width / Screen.height;
			go.transform.localScale = new Vector3(pScale.x * aspect, pScale.y, pScale.z);
			if (!string.IsNullOrEmpty(pTextureResName)) {
				uiTexture.mainTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
			}
			return uiTexture;
		}
		#endregion

		#region Events
		/// <summary>
		/// Returns true when the scene handled the back key.
		/// </summary>
		public virtual bool ProcessBackEvent()
		{
			return false;
		}

		public virtual void SwitchSceneSound(bool pEnabled)
		{
		}

		protected virtual bool AllowSceneTouch
		{
			get { return mSceneStatus == SceneStatus.ScenePlay; }
		}

		private void OnGesture(Gesture pGesture)
		{
			// A two-finger DragGesture counts as TwoFingerDrag, not Drag.
			TallenorGestureType type = GestureTypeOf(pGesture);
			ContinuousGesture continuous = pGesture as ContinuousGesture;
			// Active bits change before the accept check, so a gesture the scene rejects still
			// makes other gestures give way while it runs.
			if (continuous != null && continuous.Phase == ContinuousGesturePhase.Ended) {
				mActiveGestureTypes &= ~type;
			}
			else if (continuous != null && continuous.Phase == ContinuousGesturePhase.Started) {
				mActiveGestureTypes |= type;
			}

			if (!AcceptGesture(type)) {
				return;
			}

			// Down never comes through here; finger-down events reach ProcessScenePress through
			// OnFinger.
			switch (type) {
			case TallenorGestureType.Tap:
				ProcessSceneTapAfterBase((TapGesture)pGesture);
				break;
			case TallenorGestureType.Drag:
				ProcessSceneDragAfterBase((DragGesture)pGesture);
				break;
			case TallenorGestureType.TwoFingerDrag:
				ProcessSceneTwoFingerDragAfterBase((DragGesture)pGesture);
				break;
			case TallenorGestureType.Pinch:
				ProcessScenePinchAfterBase((PinchGesture)pGesture);
				break;
			case TallenorGestureType.Swipe:
				ProcessSceneSwipeAfterBase((SwipeGesture)pGesture);
				break;
			}
		}

		private void OnFinger(FingerEvent pEvent)
		{
			// Finger-down events go through the same accept check as gestures, under the Down
			// flag.
			if (pEvent is FingerDownEvent && AcceptGesture(TallenorGestureType.Down)) {
				ProcessScenePress((FingerDownEvent)pEvent);
			}
		}

		private bool AcceptGesture(TallenorGestureType pType)
		{
			// None (0) never passes: valid & 0 is always 0.
			if (!AllowSceneTouch || (mValidGestureTypes & pType) == 0) {
				return false;
			}
			// A gesture gives way while a gesture it is inferior to is going on.
			foreach (KeyValuePair<TallenorGestureType, TallenorGestureType[]> map in mInferiorityGestureMaps) {
				// With Pinch active and the map Pinch to [Drag, Tap], a tap or a drag is refused,
				// while a Pinch event itself still passes unless it is listed.
				if ((mActiveGestureTypes & map.Key) != 0 && Array.IndexOf(map.Value, pType) >= 0) {
					return false;
				}
			}
			return true;
		}

		private static TallenorGestureType GestureTypeOf(Gesture pGesture)
		{
			if (pGesture is TapGesture) {
				return TallenorGestureType.Tap;
			}
			if (pGesture is DragGesture) {
				return ((DragGesture)pGesture).Fingers > 1 ? TallenorGestureType.TwoFingerDrag : TallenorGestureType.Drag;
			}
			if (pGesture is PinchGesture) {
				return TallenorGestureType.Pinch;
			}
			if (pGesture is SwipeGesture) {
				return TallenorGestureType.Swipe;
			}
			return TallenorGestureType.None;
		}

		protected virtual bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
		{
			return false;
		}

		protected virtual bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
		{
			return false;
		}

		protected virtual bool ProcessSceneTwoFingerDragAfterBase(DragGesture pDragGesture)
		{
			return false;
		}

		protected virtual bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
		{
			return false;
		}

		protected virtual bool ProcessSceneSwipeAfterBase(SwipeGesture pSwipeGesture)
		{
			return false;
		}

		protected virtual bool ProcessScenePress(FingerDownEvent pDownEvent)
		{
			return false;
		}
		#endregion
	}
}
