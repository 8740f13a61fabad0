/*
 * Holds one GameStoreProductItemData per GameStoreProductId, built in Awake, and drives the store
 * screens around them. Opening either store first fetches prices through UpdateProductInfos, then
 * instantiates the prefab and wires its buttons to the handlers here. Buying and restoring are
 * coroutines that wait for the store service's callback and keep the controller busy meanwhile.
 * Both finish through FinishProcess, which saves, refreshes the labels, raises the events and
 * closes a mini store. StoreIsProcessing and ProcessBackEvent let scenes hold back their own input
 * while any of this runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenreRia.Downloading;
using RenreRia.GlobalCommon;
using ZenmeNia.StoreLib;

/// <summary>
/// The store: its products and their prices, buying and restoring through the app store, the full
/// store and the mini stores that locked items open, and the message that tells the player when a
/// purchase or a restore brought nothing.
/// </summary>
[AddComponentMenu("Game/Global/Store Controller")]
public class GameStoreController : MonoBehaviour
{
	#region 游戏设定-可配置参数
	// 商店、迷你商店与提示框在Resources中的名称
	public string storePrefabName = "common_store";
	public string miniStorePrefabName = "common_store_mini";
	public string messagePrefabName = "common_store_message";
	// 商品在应用商店中的ID前缀
	public string productPrefix = "com.example.dressup.";
	#endregion

	// 商店事件
	public enum EventState
	{
		/// <summary>
		/// Raised by FinishProcess after a successful purchase.
		/// </summary>
		BuySuccessful,
		/// <summary>
		/// Raised by FinishProcess when at least one returned id matched a known product.
		/// </summary>
		Restored,
		/// <summary>
		/// Raised by CloseStore, whether the close button, the back key or a mini store's success
		/// closed it.
		/// </summary>
		Closed
	}

	/// <summary>
	/// Receives every store event; onStoreProcressButtonClickEvent receives only those started by a
	/// store button.
	/// </summary>
	public event Action<EventState> onStoreEvent;
	// 点击了商品按钮，带按钮的名称
	public event Action<string> onStoreProductButtonClickEvent;
	// 商店按钮（购买、恢复、关闭）的处理结束
	public event Action<EventState> onStoreProcressButtonClickEvent;

	/// <summary>
	/// Set in Awake; the object survives scene loads, and a later instance would take over as the
	/// shared one.
	/// </summary>
	private static GameStoreController mSharedController;

	// 款式包，与TallenorDressAssetManager锁住的相同
	private string[] mDressModelPacks = { "princess" };
	/// <summary>
	/// Keyed by product id. FindProductItemData instead scans the values for the store's id string,
	/// since the service reports strings.
	/// </summary>
	private Dictionary<GameStoreProductId, GameStoreProductItemData> mProductItemDatas = new Dictionary<GameStoreProductId, GameStoreProductItemData>();

	private bool mStoreProductInfoIsUpdating;
	private bool mStoreIsPurchasing;
	/// <summary>
	/// The open store, full or mini, or null. mStoreIsMini tells which, and only a mini store
	/// closes itself after a success.
	/// </summary>
	private GameObject mStoreObject;
	private bool mStoreIsMini;
	private GameObject mMessageObject;

	public static GameStoreController SharedController
	{
		get { return mSharedController; }
	}

	#region 初始化
	void Awake()
	{
		mSharedController = this;
		DontDestroyOnLoad(gameObject);

		// The full version covers the contents of each other product set up below.
		AddProductItemData(GameStoreProductId.FullVersion, "full_version", "txt_store_product_full_version_obtained",
			new GameStoreProductItemContentSceneLimitationData(GameSceneId.Dress01, GameSceneId.Spa, GameSceneId.Photo, GameSceneId.GroomDress),
			new GameStoreProductItemContentInvitationLimitationData(),
			new GameStoreProductItemContentRemoveAdsData(),
			new GameStoreProductItemContentPetsData(),
			new GameStoreProductItemContentColorButtonLimitData(),
			new GameStoreProductItemContentDressModelPackData(mDressModelPacks));
		AddProductItemData(GameStoreProductId.Dresses, "dresses", null,
			new GameStoreProductItemContentDressModelPackData(mDressModelPacks),
			new GameStoreProductItemContentColorButtonLimitData());
		AddProductItemData(GameStoreProductId.Pets, "pets", null, new GameStoreProductItemContentPetsData());
		AddProductItemData(GameStoreProductId.SeniorDress, "senior_dress", null, new GameStoreProductItemContentSceneLimitationData(GameSceneId.Dress01));
		AddProductItemData(GameStoreProductId.Spa, "spa", null, new GameStoreProductItemContentSceneLimitationData(GameSceneId.Spa));
		AddProductItemData(GameStoreProductId.Photo, "photo", null, new GameStoreProductItemContentSceneLimitationData(GameSceneId.Photo));
		AddProductItemData(GameStoreProductId.Dance, "dance", null,
			new GameStoreProductItemContentSceneLimitationData(GameSceneId.GroomDress),
			new GameStoreProductItemContentInvitationLimitationData());
		AddProductItemData(GameStoreProductId.RemoveAds, "remove_ads", null, new GameStoreProductItemContentRemoveAdsData());
	}

	// 商品的标题与预览图按其ID命名
	private void AddProductItemData(GameStoreProductId pProductId, string pBundleId, string pObtainedTitle, params TallenorStoreProductItemContentBaseData[] pContents)
	{
		// Keys come from the bundle id: for "spa" the title is txt_store_product_spa and the
		// preview store_preview_spa. A second call with the same product id replaces the earlier
		// entry.
		mProductItemDatas[pProductId] = new GameStoreProductItemData(productPrefix, pBundleId, "txt_store_product_" + pBundleId, null, "store_preview_" + pBundleId, pContents, pObtainedTitle);
	}
	#endregion

	#region 状态
	public bool StoreProductInfoIsUpdating
	{
		get { return mStoreProductInfoIsUpdating; }
	}

	// 商店或提示框正在显示，或正在取得价格、购买、恢复
	public bool StoreIsProcessing
	{
		// True while prices or a purchase are pending, or while a store or message is on screen.
		// Both entry methods refuse to start while it holds.
		get { return mStoreProductInfoIsUpdating || mStoreIsPurchasing || mStoreObject != null || mMessageObject != null; }
	}

	public bool IsAllContentsObtained
	{
		get
		{
			// True only when each product in the table reports IsContentsObtained.
			foreach (GameStoreProductItemData itemData in mProductItemDatas.Values) {
				if (!itemData.IsContentsObtained) {
					return false;
				}
			}
			return true;
		}
	}
	#endregion

	#region 商店界面
	public IEnumerator UpdateProductInfosAndEnterStore(bool pEnterStore)
	{
		// A request made while busy is dropped, not queued, so a second tap during a price fetch
		// opens nothing.
		if (StoreIsProcessing) {
			yield break;
		}
		yield return StartCoroutine(UpdateProductInfos());
		if (pEnterStore) {
			// FullVersion is passed only to fill the argument; ShowStore uses the product id only
			// for a mini store.
			ShowStore(storePrefabName, false, GameStoreProductId.FullVersion);
		}
	}

	// 迷你商店只显示一个商品
	public IEnumerator UpdateProductInfosAndShowMiniStore(GameStoreProductId pProductId, bool pShowMiniStore)
	{
		if (StoreIsProcessing) {
			yield break;
		}
		yield return StartCoroutine(UpdateProductInfos());
		if (pShowMiniStore) {
			// pShowMiniStore false only refreshes the prices.
			ShowStore(miniStorePrefabName, true, pProductId);
		}
	}

	public void UpdateStoreProductItemPriceLabels()
	{
		// With no store open there are no labels to refresh.
		if (mStoreObject == null) {
			return;
		}
		foreach (GameUIStoreProductSpriteButton productButton in mStoreObject.GetComponentsInChildren<GameUIStoreProductSpriteButton>()) {
			productButton.UpdatePriceLabel();
		}
	}

	// 商店处理了返回按钮时返回true：先关闭提示框，再关闭商店；取得价格或购买时不处理其他
	public bool ProcessBackEvent()
	{
		// A message sits above the store, so it closes first. During a fetch or purchase the key
		// is swallowed, so the store cannot close with a result still pending.
		if (mMessageObject != null) {
			CloseMessage();
			return true;
		}
		if (mStoreProductInfoIsUpdating || mStoreIsPurchasing) {
			return true;
		}
		if (mStoreObject != null) {
			CloseStore(false);
			return true;
		}
		return false;
	}

	private void ShowStore(string pPrefabName, bool pIsMini, GameStoreProductId pMiniProductId)
	{
		// Parented under the main controller's screen root; the buttons subscribe to this
		// controller, and destroying the object takes them with it.
		mStoreObject = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, TallenorPrefabLoader.LoadPrefab(pPrefabName));
		mStoreIsMini = pIsMini;

		foreach (GameUISpriteIDButton button in mStoreObject.GetComponentsInChildren<GameUISpriteIDButton>()) {
			button.onWidgetClicked += OnSpriteButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
		}
		foreach (GameUIStoreProductSpriteButton productButton in mStoreObject.GetComponentsInChildren<GameUIStoreProductSpriteButton>()) {
			if (pIsMini) {
				// In a mini store every product button is set to the one product, overriding the
				// ids in the prefab.
				productButton.storeProductId = pMiniProductId;
			}
			// Each product button's id must be in mProductItemDatas, because the dictionary
			// indexer throws for a missing key.
			productButton.StoreProductData = mProductItemDatas[productButton.storeProductId];
			productButton.onWidgetClicked += OnProductButtonClicked;
			productButton.onWidgetPressed += OnSpriteButtonPressed;
		}

		// 迷你商店显示商品的预览图与标题
		GameUIPopupStoreProductContent productContent = mStoreObject.GetComponentInChildren<GameUIPopupStoreProductContent>();
		// Only the mini store gets the preview picture and title; the full store keeps what its
		// prefab shows.
		if (pIsMini && productContent != null) {
			GameStoreProductItemData itemData = mProductItemDatas[pMiniProductId];
			productContent.ContentTexture = Resources.Load(itemData.UiPreviewTexture, typeof(Texture)) as Texture;
			productContent.ContentTitle = Localization.Get(itemData.Title);
		}
	}

	private void CloseStore(bool pByButton)
	{
		// Clearing mStoreObject is what ends StoreIsProcessing for the store. Closed counts as a
		// button event only when pByButton is true.
		Destroy(mStoreObject);
		mStoreObject = null;
		RaiseStoreEvent(EventState.Closed, pByButton);
	}

	private void ShowMessage(string pMessageKey)
	{
		// The message goes under the same screen root as the store; while it exists,
		// AllowStoreTouch blocks the store's buttons.
		mMessageObject = TallenorGlobalDefs.AddChild(GameMainController.SharedController.ScreenRootTrans.gameObject, TallenorPrefabLoader.LoadPrefab(messagePrefabName));
		mMessageObject.GetComponentInChildren<UILabel>().text = Localization.Get(pMessageKey);
		foreach (GameUISpriteIDButton button in mMessageObject.GetComponentsInChildren<GameUISpriteIDButton>()) {
			button.onWidgetClicked += OnMessageButtonClicked;
			button.onWidgetPressed += OnSpriteButtonPressed;
		}
	}

	private void CloseMessage()
	{
		Destroy(mMessageObject);
		mMessageObject = null;
	}
	#endregion

	#region 商品信息、购买与恢复
	// 向应用商店取得价格；之后场景也刷新它的显示
	private IEnumerator UpdateProductInfos()
	{
		// While this is set, StoreIsProcessing is true and the back key is swallowed.
		mStoreProductInfoIsUpdating = true;

		List<string> productIds = new List<string>();
		foreach (GameStoreProductItemData itemData in mProductItemDatas.Values) {
			productIds.Add(itemData.ProductId);
		}
		StoreProductInfo[] productInfos = null;
		// The service answers through a callback, and the loop below polls each frame until the
		// array has been set.
		StoreService.RequestProductInfos(productIds.ToArray(), delegate(StoreProductInfo[] pProductInfos) {
			productInfos = pProductInfos;
		});
		while (productInfos == null) {
			yield return null;
		}

		// Returned products not in the table are skipped.
		foreach (StoreProductInfo productInfo in productInfos) {
			GameStoreProductItemData itemData = FindProductItemData(productInfo.productId);
			if (itemData != null) {
				itemData.Price = productInfo.price;
				itemData.CurrencySymbol = productInfo.currencySymbol;
			}
		}
		mStoreProductInfoIsUpdating = false;

		// Scenes refresh their own labels too, since the store itself may not be open yet.
		if (GameMainController.SharedController.CurSceneManager != null) {
			GameMainController.SharedController.CurSceneManager.UpdateStoreProductItemPriceLabels();
		}
	}

	private IEnumerator BuyProduct(GameStoreProductItemData pItemData)
	{
		mStoreIsPurchasing = true;
		// answered ends the wait; paid chooses between success and the failure message.
		bool answered = false;
		bool paid = false;
		StoreService.Purchase(pItemData.ProductId, delegate(bool pPaid) {
			paid = pPaid;
			answered = true;
		});
		while (!answered) {
			yield return null;
		}
		mStoreIsPurchasing = false;

		// A failed or cancelled purchase shows a message and raises no event, so the store stays
		// open.
		if (!paid) {
			ShowMessage("txt_store_message_buy_failed");
			yield break;
		}
		pItemData.ObtainContents(true);
		FinishProcess(EventState.BuySuccessful);
	}

	// 恢复应用商店记录的已购商品
	private IEnumerator RestoreProducts()
	{
		mStoreIsPurchasing = true;
		// null means no answer yet. An empty array ends the wait and leads to the nothing-restored
		// message.
		string[] productIds = null;
		StoreService.RestorePurchases(delegate(string[] pProductIds) {
			productIds = pProductIds;
		});
		while (productIds == null) {
			yield return null;
		}
		mStoreIsPurchasing = false;

		// Becomes true when at least one returned id matches a known product; each match obtains
		// its contents.
		bool restored = false;
		foreach (string productId in productIds) {
			GameStoreProductItemData itemData = FindProductItemData(productId);
			if (itemData != null) {
				itemData.ObtainContents(false);
				restored = true;
			}
		}
		if (!restored) {
			ShowMessage("txt_store_message_nothing_restored");
			yield break;
		}
		FinishProcess(EventState.Restored);
	}

	// 保存所得内容，刷新价格标签；迷你商店随即关闭
	private void FinishProcess(EventState pState)
	{
		// PlayerPrefs.Save writes the stored preferences to disk now.
		PlayerPrefs.Save();
		UpdateStoreProductItemPriceLabels();
		// The event is raised before a mini store closes, so listeners such as the lock mask see
		// the success before Closed.
		RaiseStoreEvent(pState, true);
		if (mStoreIsMini && mStoreObject != null) {
			CloseStore(true);
		}
	}

	private GameStoreProductItemData FindProductItemData(string pProductId)
	{
		foreach (GameStoreProductItemData itemData in mProductItemDatas.Values) {
			if (itemData.ProductId == pProductId) {
				return itemData;
			}
		}
		return null;
	}

	private void RaiseStoreEvent(EventState pState, bool pByButton)
	{
		if (onStoreEvent != null) {
			onStoreEvent(pState);
		}
		if (pByButton && onStoreProcressButtonClickEvent != null) {
			onStoreProcressButtonClickEvent(pState);
		}
	}
	#endregion

	#region 事件处理
	// 提示框显示或正在处理时，商店的按钮不响应
	private bool AllowStoreTouch
	{
		// Fetching prices does not block touches here; the store only appears after the prices
		// have arrived.
		get { return mMessageObject == null && !mStoreIsPurchasing; }
	}

	private void OnSpriteButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if (!AllowStoreTouch) {
			return;
		}
		// The cast holds because ShowStore subscribes only GameUISpriteIDButton objects to this
		// handler.
		switch (((GameUISpriteIDButton)pButton).buttonId) {
		case GameButtonId.Store_Close:
			CloseStore(true);
			break;
		case GameButtonId.Store_Restore:
			StartCoroutine(RestoreProducts());
			break;
		}
	}

	// 已拥有的商品不再购买
	private void OnProductButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		if (!AllowStoreTouch) {
			return;
		}
		GameUIStoreProductSpriteButton productButton = (GameUIStoreProductSpriteButton)pButton;
		// The click is reported even for an owned product, before the ownership check.
		if (onStoreProductButtonClickEvent != null) {
			onStoreProductButtonClickEvent(productButton.name);
		}
		if (productButton.StoreProductData.IsContentsObtained) {
			return;
		}
		StartCoroutine(BuyProduct((GameStoreProductItemData)productButton.StoreProductData));
	}

	private void OnMessageButtonClicked(TallenorUIWidget<TallenorUISpriteButtonData> pButton)
	{
		// Any button on the message closes it; nothing else is raised.
		CloseMessage();
	}

	private void OnSpriteButtonPressed(TallenorUIWidget<TallenorUISpriteButtonData> pButton, bool pIsDown)
	{
		pButton.Pressed = pIsDown;
	}
	#endregion
}
