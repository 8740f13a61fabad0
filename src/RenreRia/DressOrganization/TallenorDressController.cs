/*
 * Keeps the dressing state of the bound character in two steps. Changes are first queued by slot,
 * where a slot is the item's category. UpdateStyleItems then applies them: it instantiates the
 * cached model prefabs under the character and records each item's SkinnedMeshRenderer by slot.
 * Suits are expanded into their pieces through the asset manager's suit table, both when preparing
 * and when checking whether something is dressed. Skin textures follow the same prepare-then-apply
 * order through UpdateDressSkin. The remaining members poll readiness, read the dressed state,
 * store ad unlocks in PlayerPrefs, toggle the idle animation and play the photo effects.
 */
using System.Collections.Generic;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// Dresses a character: style items are prepared by slot (their category), with their models
	/// loaded, then put on together, each item's renderer linked to its slot; a suit is prepared as
	/// its pieces. It also keeps the items unlocked by rewarded ads, and starts and stops the
	/// character's idle animation.
	/// </summary>
	public class TallenorDressController : MonoBehaviour
	{
		private static TallenorDressController mSharedController;

		protected Transform mCharacterTrans;
		protected string mCharacterName;
		// 已穿着与准备穿着的款式、准备脱下的部位，按部位
		protected Dictionary<string, TallenorDressStyleCategoryItemData> mDressedStyleItems = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		protected Dictionary<string, TallenorDressStyleCategoryItemData> mWillAddedStyleItems = new Dictionary<string, TallenorDressStyleCategoryItemData>();
		protected List<string> mWillRemovedStyleItems = new List<string>();
		// 已载入的款式模型，按款式名
		protected Dictionary<string, GameObject> mStyleItemModels = new Dictionary<string, GameObject>();
		// 准备换的皮肤：部位 -> 贴图；已换上的皮肤：部位 -> 皮肤款式名
		protected Dictionary<string, Texture> mWillSwitchSkins = new Dictionary<string, Texture>();
		protected Dictionary<string, string> mSkinnedItems = new Dictionary<string, string>();

		// 已穿着款式的渲染器，按部位
		public Dictionary<string, SkinnedMeshRenderer> mDressedSytleItemLinkedRenderers = new Dictionary<string, SkinnedMeshRenderer>();

		public static TallenorDressController SharedController
		{
			get { return mSharedController; }
		}

		protected virtual void Awake()
		{
			// The latest instance to wake becomes the shared one and survives scene loads, so the
			// dressing state carries across scenes.
			mSharedController = this;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Binds the character. A new character starts undressed, with its basic dress prepared;
		/// binding the same one again keeps what it wears.
		/// </summary>
		public void SetDressCharacter(Transform pCharacterTrans, string pCharacterName)
		{
			mCharacterName = pCharacterName;
			// The name is updated even when the transform is the same one, but in that case the
			// dressed state is left as it is.
			if (pCharacterTrans == mCharacterTrans) {
				return;
			}
			mCharacterTrans = pCharacterTrans;
			// Only the slot state is reset here; loaded models and skin entries are kept. The
			// basic dress is queued but is not put on until UpdateStyleItems runs.
			mDressedStyleItems.Clear();
			mDressedSytleItemLinkedRenderers.Clear();
			mWillAddedStyleItems.Clear();
			mWillRemovedStyleItems.Clear();
			PrepareDesignStyleItems(TallenorDressAssetManager.SharedManager.BasicDressItems(pCharacterName));
		}

		public bool AllBasicDressPrepareIsReady
		{
			// This stays false until a character is bound, even when nothing is queued.
			get { return mCharacterTrans != null && AllWillAddedStyleItemsIsReady; }
		}

		#region 准备
		// 部位 -> 款式名
		public void PrepareDesignStyleItems(Dictionary<string, string> pStyleItems)
		{
			if (pStyleItems == null) {
				return;
			}
			// The dictionary key is not used as the slot: each item goes to its own category.
			// Names not in the catalogue are skipped.
			foreach (KeyValuePair<string, string> item in pStyleItems) {
				TallenorDressStyleCategoryItemData itemData = TallenorDressAssetManager.SharedManager.GetDressStyleItemData(item.Value);
				if (itemData != null) {
					PrepareAddStyleItem(item.Value, itemData);
				}
			}
		}

		public void PrepareAddStyleItem(string pItemName, TallenorDressStyleCategoryItemData pItemData)
		{
			// A suit is never queued itself. Its pieces are queued in its place, each on its own
			// slot.
			if (IsSuit(pItemData)) {
				foreach (TallenorDressStyleCategoryItemData piece in SuitPieces(pItemData)) {
					PrepareAddStyleItem(piece.itemInfo.name, piece);
				}
				return;
			}

			TallenorDressStyleItemInfo itemInfo = pItemData.StyleItemInfo;
			if (!mStyleItemModels.ContainsKey(itemInfo.name)) {
				// The model is loaded synchronously from Resources at modelPack/modelItem and
				// cached by item name, so later prepares of the same item load nothing.
				GameObject model = Resources.Load(itemInfo.modelPack + "/" + itemInfo.modelItem, typeof(GameObject)) as GameObject;
				if (model == null) {
					// A missing model leaves the queues untouched, so the item is simply not put
					// on.
					Debug.LogError("TallenorDressController: no model for " + itemInfo.name);
					return;
				}
				mStyleItemModels[itemInfo.name] = model;
			}
			// Adding cancels a pending removal on the same slot. A second add on a slot replaces
			// the first one before anything is applied.
			mWillRemovedStyleItems.Remove(itemInfo.category);
			mWillAddedStyleItems[itemInfo.category] = pItemData;
		}

		public void PrepareRemoveStyleItem(string pItemName, TallenorDressStyleCategoryItemData pItemData)
		{
			if (IsSuit(pItemData)) {
				foreach (TallenorDressStyleCategoryItemData piece in SuitPieces(pItemData)) {
					PrepareRemoveStyleItem(piece.itemInfo.name, piece);
				}
				return;
			}

			// 只脱下所指名的款式
			string slot = pItemData.StyleItemInfo.category;
			// Removal is queued only when the named item is the one dressed in its slot (compared
			// by reference) and the slot is not already queued. A pending add on that slot is left
			// in place, and because removals are applied first, that item still ends up dressed.
			if (pItemData.itemInfo.name == pItemName && CurrStyleItemData(slot) == pItemData && !mWillRemovedStyleItems.Contains(slot)) {
				mWillRemovedStyleItems.Add(slot);
			}
		}

		// 脱下界面分类中所有已穿着的款式
		public void PrepareRemoveStyleItemsByUICategory(TallenorUIDressCategoryData pUICategoryData)
		{
			foreach (TallenorDressCategoryItemPackData itemPack in pUICategoryData.CategoryItemPackDatas) {
				foreach (TallenorDressIconCategoryItemData itemData in itemPack.ItemDatas.Values) {
					// Only dressed style items are removed. A suit counts as dressed when all of
					// its pieces are.
					if (itemData is TallenorDressStyleCategoryItemData && StyleItemIsDressed(itemData.itemInfo.name)) {
						PrepareRemoveStyleItem(itemData.itemInfo.name, (TallenorDressStyleCategoryItemData)itemData);
					}
				}
			}
		}

		// 不再穿上准备中的款式（只为载入其资源而准备的）
		public void removePrepareAddStyleItem(string pItemName)
		{
			// The loop runs over a copy because removing from a dictionary while enumerating it
			// throws. Every slot holding that item is cleared, while its cached model stays.
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> item in new List<KeyValuePair<string, TallenorDressStyleCategoryItemData>>(mWillAddedStyleItems)) {
				if (item.Value.itemInfo.name == pItemName) {
					mWillAddedStyleItems.Remove(item.Key);
				}
			}
		}

		// 皮肤的贴图准备换到它的部位上
		public void PrepareSwitchSkin(TallenorDressSkinCategoryItemData pItemData)
		{
			TallenorDressSkinItemInfo skinInfo = pItemData.SkinItemInfo;
			// A texture that fails to load is stored as null, which AllWillSwitchSkinItemsIsReady
			// reports. The part's skin name is recorded at once, before the texture is applied.
			mWillSwitchSkins[skinInfo.part] = Resources.Load(skinInfo.texture, typeof(Texture)) as Texture;
			mSkinnedItems[skinInfo.part] = skinInfo.name;
		}

		public bool StyleItemIsSkinned(string pItemName)
		{
			return mSkinnedItems.ContainsValue(pItemName);
		}

		// 模型同步载入，准备时就绪
		public bool AllWillAddedStyleItemsIsReady
		{
			get
			{
				// An empty queue gives true.
				foreach (TallenorDressStyleCategoryItemData itemData in mWillAddedStyleItems.Values) {
					if (!mStyleItemModels.ContainsKey(itemData.itemInfo.name)) {
						return false;
					}
				}
				return true;
			}
		}

		public bool AllWillSwitchSkinItemsIsReady
		{
			get { return !mWillSwitchSkins.ContainsValue(null); }
		}

		public bool UiCategoryIconUiAtlasesIsReady(TallenorUIDressCategoryData pUICategoryData)
		{
			// Asks each item's pack for its atlas and returns false at the first one not yet
			// prepared, so callers can call it again until it gives true. Items with no pack are
			// skipped, and an empty category gives true.
			foreach (TallenorDressCategoryItemPackData itemPack in pUICategoryData.CategoryItemPackDatas) {
				foreach (TallenorDressIconCategoryItemData itemData in itemPack.ItemDatas.Values) {
					if (itemData.linkedIconPackBundleData != null && !itemData.linkedIconPackBundleData.PrepareUiAtlas(itemData.itemInfo.iconInUiAtlas)) {
						return false;
					}
				}
			}
			return true;
		}
		#endregion

		#region 穿着
		/// <summary>
		/// Puts the prepared changes on: removals, then additions. pUpdateStyle shows the dressed
		/// items' renderers again (a scene may have hidden some), pUpdateSkin switches the prepared
		/// skins, and pUpdateAll puts on again the dressed items whose renderer has gone.
		/// </summary>
		public void UpdateStyleItems(bool pUpdateStyle = true, bool pUpdateSkin = true, bool pUpdateAll = true)
		{
			// Removals run before additions, so a slot that is both removed and re-added in one
			// round ends up with the new item.
			foreach (string slot in mWillRemovedStyleItems) {
				RemoveStyleItemRenderer(slot);
				mDressedStyleItems.Remove(slot);
			}
			mWillRemovedStyleItems.Clear();

			// Each added item replaces the slot's dressed entry and its old model object.
			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> item in mWillAddedStyleItems) {
				mDressedStyleItems[item.Key] = item.Value;
				AddStyleItemRenderer(item.Key, item.Value);
			}
			mWillAddedStyleItems.Clear();

			foreach (KeyValuePair<string, TallenorDressStyleCategoryItemData> item in mDressedStyleItems) {
				SkinnedMeshRenderer linkedRenderer;
				mDressedSytleItemLinkedRenderers.TryGetValue(item.Key, out linkedRenderer);
				// A destroyed renderer compares equal to null in Unity, so pUpdateAll rebuilds it
				// from the cached model. Items just added above already have a renderer and are
				// only shown again.
				if (pUpdateAll && linkedRenderer == null) {
					AddStyleItemRenderer(item.Key, item.Value);
				}
				else if (pUpdateStyle && linkedRenderer != null) {
					linkedRenderer.gameObject.SetActive(true);
				}
			}

			if (pUpdateSkin) {
				UpdateDressSkin();
			}
		}

		// 把准备的皮肤贴图换到角色对应部位的渲染器上
		public void UpdateDressSkin()
		{
			foreach (KeyValuePair<string, Texture> skin in mWillSwitchSkins) {
				// This needs a bound character whenever skins are pending. Find takes the part's
				// name as a path below the character.
				Transform part = mCharacterTrans.Find(skin.Key);
				if (part != null && part.GetComponent<SkinnedMeshRenderer>() != null) {
					// Reading material gives the renderer its own material instance, so other
					// renderers that share the material keep their texture.
					part.GetComponent<SkinnedMeshRenderer>().material.mainTexture = skin.Value;
				}
			}
			// Pending skins are cleared even for parts that were not found, so a missing part
			// simply drops its skin.
			mWillSwitchSkins.Clear();
		}

		// 款式的模型放到角色下，其渲染器连到部位
		private void AddStyleItemRenderer(string pSlot, TallenorDressStyleCategoryItemData pItemData)
		{
			RemoveStyleItemRenderer(pSlot);
			// This needs the model cached by PrepareAddStyleItem. The clone is named after the
			// item so that it can be found by name.
			GameObject itemObject = Instantiate(mStyleItemModels[pItemData.itemInfo.name]);
			itemObject.name = pItemData.itemInfo.name;
			// Passing false for worldPositionStays keeps the prefab's local pose relative to the
			// character.
			itemObject.transform.SetParent(mCharacterTrans, false);
			// The search includes inactive children. The result is null when the model has no
			// SkinnedMeshRenderer.
			mDressedSytleItemLinkedRenderers[pSlot] = itemObject.GetComponentInChildren<SkinnedMeshRenderer>(true);
		}

		protected void RemoveStyleItemRenderer(string pSlot)
		{
			SkinnedMeshRenderer linkedRenderer;
			if (mDressedSytleItemLinkedRenderers.TryGetValue(pSlot, out linkedRenderer) && linkedRenderer != null) {
				Transform itemTrans = linkedRenderer.transform;
				// Climbs to the object directly under the character, which is the instantiated
				// item root, so the whole model is destroyed and not only the renderer's own
				// object.
				while (itemTrans.parent != null && itemTrans.parent != mCharacterTrans) {
					itemTrans = itemTrans.parent;
				}
				// 先隐藏，这一帧里按名称查找的就已找不到它
				itemTrans.gameObject.SetActive(false);
				Destroy(itemTrans.gameObject);
			}
			// The slot entry is removed even when its renderer was already gone.
			mDressedSytleItemLinkedRenderers.Remove(pSlot);
		}
		#endregion

		#region 查询
		// 款式（或套装的每一件）是否穿着
		public bool StyleItemIsDressed(string pItemName)
		{
			TallenorDressStyleCategoryItemData itemData = TallenorDressAssetManager.SharedManager.GetDressStyleItemData(pItemName);
			// A suit counts as dressed only when every piece is dressed; a suit with no pieces
			// gives true.
			if (itemData != null && IsSuit(itemData)) {
				foreach (TallenorDressStyleCategoryItemData piece in SuitPieces(itemData)) {
					if (!StyleItemIsDressed(piece.itemInfo.name)) {
						return false;
					}
				}
				return true;
			}
			// Other names are matched only against dressed items; queued items do not count.
			foreach (TallenorDressStyleCategoryItemData dressedItem in mDressedStyleItems.Values) {
				if (dressedItem.itemInfo.name == pItemName) {
					return true;
				}
			}
			return false;
		}

		public TallenorDressStyleCategoryItemData CurrStyleItemData(string pSlot)
		{
			TallenorDressStyleCategoryItemData itemData;
			return mDressedStyleItems.TryGetValue(pSlot, out itemData) ? itemData : null;
		}

		// 渲染器所在对象对应的已穿着款式
		public TallenorDressStyleCategoryItemData GetDressStyleCategoryItemData(GameObject pRendererObject)
		{
			foreach (KeyValuePair<string, SkinnedMeshRenderer> item in mDressedSytleItemLinkedRenderers) {
				// Matches only the renderer's own GameObject, not its parents or children.
				if (item.Value != null && item.Value.gameObject == pRendererObject) {
					return CurrStyleItemData(item.Key);
				}
			}
			return null;
		}

		// 套装本身的款式以套装名为模型
		private bool IsSuit(TallenorDressStyleCategoryItemData pItemData)
		{
			return TallenorDressAssetManager.SharedManager.SuitDatas.ContainsKey(pItemData.StyleItemInfo.modelItem);
		}

		private List<TallenorDressStyleCategoryItemData> SuitPieces(TallenorDressStyleCategoryItemData pSuitData)
		{
			List<TallenorDressStyleCategoryItemData> pieces = new List<TallenorDressStyleCategoryItemData>();
			foreach (TallenorDressIconCategoryItemData itemData in TallenorDressAssetManager.SharedManager.SuitDatas[pSuitData.StyleItemInfo.modelItem].Values) {
				// The suit's own item and any entries that are not style items are left out, so
				// the list holds only the wearable pieces.
				if (itemData != pSuitData && itemData is TallenorDressStyleCategoryItemData) {
					pieces.Add((TallenorDressStyleCategoryItemData)itemData);
				}
			}
			return pieces;
		}
		#endregion

		#region 看广告解锁的款式
		public void AddRewardUnlockDressItem(string pModelItem)
		{
			// Keyed by model item name and not saved to disk here. DressItemIsRewardUnlocked reads
			// the flag back.
			PlayerPrefs.SetInt("DressRewardUnlocked_" + pModelItem, 1);
		}

		public bool DressItemIsRewardUnlocked(string pModelItem)
		{
			return PlayerPrefs.GetInt("DressRewardUnlocked_" + pModelItem, 0) == 1;
		}
		#endregion

		// 停止或恢复角色的Idle动画循环
		public void StopCharacterIdleAnimation(bool pStop)
		{
			if (mCharacterTrans == null) {
				return;
			}
			TallenorRoleIdleAnimationPlayer player = mCharacterTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
			if (player == null) {
				return;
			}
			// Stopping halts the current animation and then disables the player; resuming only
			// re-enables it.
			if (pStop) {
				player.StopAnimation();
			}
			player.enabled = !pStop;
		}

		#region 照片场景的服饰特效
		// 整身与每件款式上的特效，播放一段时间后移除
		public string photoSuitEffectResourceName = "Effects/photo_suit_effect";
		public string photoDressedEffectResourceName = "Effects/photo_dressed_effect";
		public float photoEffectDuration = 2f;

		public void DressShowPhotoSuitEffect()
		{
			ShowPhotoEffect(photoSuitEffectResourceName, mCharacterTrans);
		}

		public void DressShowPhotoDressedEffect()
		{
			foreach (SkinnedMeshRenderer linkedRenderer in mDressedSytleItemLinkedRenderers.Values) {
				if (linkedRenderer != null) {
					ShowPhotoEffect(photoDressedEffectResourceName, linkedRenderer.transform);
				}
			}
		}

		private void ShowPhotoEffect(string pResourceName, Transform pParentTrans)
		{
			// The prefab is loaded on each call. A missing prefab, or an unbound character for the
			// suit effect, shows nothing.
			GameObject effectPrefab = Resources.Load(pResourceName, typeof(GameObject)) as GameObject;
			if (effectPrefab == null || pParentTrans == null) {
				return;
			}
			GameObject effect = TallenorGlobalDefs.AddChild(pParentTrans.gameObject, effectPrefab);
			// Every particle system in the effect is started, and the whole effect is destroyed
			// after photoEffectDuration seconds.
			foreach (ParticleSystem particle in effect.GetComponentsInChildren<ParticleSystem>()) {
				particle.Play();
			}
			Destroy(effect, photoEffectDuration);
		}
		#endregion
	}
}
