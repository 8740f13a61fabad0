/*
 * Covers a locked scene until one outcome ends it: the map button, the back key with no store
 * open, or a purchase or restore reported by the store controller. Finish uses
 * mSceneLockMaskIsProcessing so the event fires once, then destroys the mask. OwenerSceneId and
 * mSelfLockMaskType must be set before Start, since Start may open the scene's mini store right
 * away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

/// <summary>
/// The mask over a locked scene: it offers the way back to the map and the scene's mini store, and
/// reports which one ended it: Common_Map, or Store_Mini_BuySucceed once a purchase or a restore
/// succeeded (the scene then checks whether it may be entered).
/// </summary>
[AddComponentMenu("Game/Common/Scene Lock Mask")]
public class GameSceneLockMask : MonoBehaviour
{
	// 先显示锁，或先打开迷你商店；在Start之前设定
	public GameSceneLockMaskType mSelfLockMaskType = GameSceneLockMaskType.ShowLockFirst;

	/// <summary>
	/// Raised at most once, with Common_Map or Store_Mini_BuySucceed.
	/// </summary>
	public event Action<GameButtonId> onSceneLockMaskProcessFinished;

	// 各场景的迷你商店所卖的商品
	private static readonly Dictionary<GameSceneId, GameStoreProductId> mSceneProductIds = new Dictionary<GameSceneId, GameStoreProductId>() {
		{GameSceneId.Dress01, GameStoreProductId.SeniorDress},
		{GameSceneId.Spa, GameStoreProductId.Spa},
		{GameSceneId.Photo, GameStoreProductId.Photo},
		{GameSceneId.GroomDress, GameStoreProductId.Dance},
		{GameSceneId.Dance, GameStoreProductId.Dance}
	};

	private GameSceneId mOwenerSceneId;
	/// <summary>
	/// Stays true until Finish runs; any later outcome is ignored.
	/// </summary>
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

	void Start()
	{
		foreach (GameUISpriteIDButton button in GetComponentsInChildren<GameUISpriteIDButton>()) {
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
		}
		// Subscribed here and removed in OnDestroy; the removal first checks that the store
		// controller still exists.
		GameStoreController.SharedController.onStoreEvent += OnStoreEvent;

		if (mSelfLockMaskType == GameSceneLockMaskType.ShowMiniStoreFirst) {
			ShowMiniStore();
		}
	}

	void OnDestroy()
	{
		if (GameStoreController.SharedController != null) {
			GameStoreController.SharedController.onStoreEvent -= OnStoreEvent;
		}
	}

	// 返回按钮先关闭打开的迷你商店，否则与地图按钮相同
	public void ProcessBackEvent()
	{
		// An open store or message takes the back key first. The mask ends with Common_Map only
		// when the store handled nothing.
		if (GameStoreController.SharedController.ProcessBackEvent()) {
			return;
		}
		Finish(GameButtonId.Common_Map);
	}

	private void ShowMiniStore()
	{
		GameStoreProductId productId;
		// A scene with no entry, such as Makeup, opens no mini store. Dance and GroomDress both
		// sell the Dance product.
		if (mSceneProductIds.TryGetValue(mOwenerSceneId, out productId)) {
			StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(productId, true));
		}
	}

	// 迷你商店打开时，面具的按钮不响应
	private void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		// While the store shows anything or is busy, the mask's buttons are ignored, so the map
		// button cannot end the mask beneath an open store.
		if (GameStoreController.SharedController.StoreIsProcessing) {
			return;
		}
		switch (((GameUISpriteIDButton)pButton).buttonId) {
		case GameButtonId.Common_Map:
			Finish(GameButtonId.Common_Map);
			break;
		case GameButtonId.Common_Store:
			ShowMiniStore();
			break;
		}
	}

	private void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}

	private void OnStoreEvent(GameStoreController.EventState pState)
	{
		// Any successful buy or restore ends the mask, whichever product it was for; a Closed
		// event leaves the mask in place.
		if (pState == GameStoreController.EventState.BuySuccessful || pState == GameStoreController.EventState.Restored) {
			Finish(GameButtonId.Store_Mini_BuySucceed);
		}
	}

	private void Finish(GameButtonId pButtonId)
	{
		// Stops a second outcome, such as a store event arriving after the map button already ran.
		if (!mSceneLockMaskIsProcessing) {
			return;
		}
		mSceneLockMaskIsProcessing = false;
		if (onSceneLockMaskProcessFinished != null) {
			onSceneLockMaskProcessFinished(pButtonId);
		}
		Destroy(gameObject);
	}
}
