using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The store: its products and their prices, buying and restoring, the full store and the mini
/// stores that locked items open.
/// </summary>
public class GameStoreController : MonoBehaviour
{
	private static GameStoreController mSharedController;

	private bool mStoreProductInfoIsUpdating;

	public static GameStoreController SharedController
	{
		get { return mSharedController; }
	}

	void Awake()
	{
		mSharedController = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool StoreProductInfoIsUpdating
	{
		get { return mStoreProductInfoIsUpdating; }
	}

	public IEnumerator UpdateProductInfosAndEnterStore(bool pShowStore)
	{
		yield break;
	}

	public void UpdateStoreProductItemPriceLabels()
	{
	}

	// 商店处理了返回按钮时返回true
	public bool ProcessBackEvent()
	{
		return false;
	}

	#region 小商店
	public enum EventState
	{
		BuySuccessful
	}

	public event Action<EventState> onStoreEvent;

	private GameStoreProductId? mMiniStoreProductId;

	// 最近请求的小商店的商品，没有请求时为null
	public GameStoreProductId? MiniStoreProductId
	{
		get { return mMiniStoreProductId; }
	}

	public IEnumerator UpdateProductInfosAndShowMiniStore(GameStoreProductId pProductId, bool pShowStore)
	{
		mMiniStoreProductId = pProductId;
		yield break;
	}
	#endregion
}
