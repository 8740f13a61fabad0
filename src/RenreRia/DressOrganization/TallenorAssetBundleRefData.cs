/*
 * Keeps each asset loaded from Resources once per name, with a count of its current users.
 * Subclasses pair UseAsset with UnuseAsset, and CleanAllUnusedDatas unloads and forgets every
 * asset whose count is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// The assets of a pack, loaded when first used and counted by use, so that those no longer used
	/// can be released together.
	/// </summary>
	public class TallenorAssetBundleRefData
	{
		private Dictionary<string, Object> mAssets = new Dictionary<string, Object>();
		private Dictionary<string, int> mUseCounts = new Dictionary<string, int>();

		protected Object LoadAsset(string pName, Type pType)
		{
			Object asset;
			if (!mAssets.TryGetValue(pName, out asset)) {
				asset = Resources.Load(pName, pType);
				// A failed load caches nothing, so a later call tries Resources again.
				if (asset == null) {
					return null;
				}
				mAssets[pName] = asset;
				// The count starts at zero, so an asset only loaded and never used is freed by the
				// next clean.
				mUseCounts[pName] = 0;
			}
			return asset;
		}

		protected Object UseAsset(string pName, Type pType)
		{
			Object asset = LoadAsset(pName, pType);
			if (asset != null) {
				mUseCounts[pName]++;
			}
			return asset;
		}

		protected void UnuseAsset(string pName)
		{
			// The count never goes below zero, and unknown names are ignored.
			if (mUseCounts.ContainsKey(pName) && mUseCounts[pName] > 0) {
				mUseCounts[pName]--;
			}
		}

		// 释放不再使用的资源
		public void CleanAllUnusedDatas()
		{
			// The loop runs over a copy because it removes entries as it goes.
			foreach (KeyValuePair<string, int> useCount in new List<KeyValuePair<string, int>>(mUseCounts)) {
				if (useCount.Value > 0) {
					continue;
				}
				Resources.UnloadAsset(mAssets[useCount.Key]);
				mAssets.Remove(useCount.Key);
				mUseCounts.Remove(useCount.Key);
			}
		}
	}
}
