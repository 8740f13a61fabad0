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

	// 商店事件：购买成功或恢复购买
	public enum EventState
	{
		BuySuccessful,
		Restored
	}

	public event System.Action<EventState> onStoreEvent;
}
