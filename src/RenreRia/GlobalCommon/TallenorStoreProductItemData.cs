namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// A product of the store: its id in the app store (prefix and bundle id), its title key, its
	/// widget's data and preview texture, the contents it gives, and the price the app store reports.
	/// </summary>
	public class TallenorStoreProductItemData
	{
		private string mPrefix;
		private string mBundleId;
		private string mTitle;
		private TallenorUIWidgetData mUiData;
		private string mUiPreviewTexture;
		private TallenorStoreProductItemContentBaseData[] mContents;

		public TallenorStoreProductItemData(string pPrefix, string pBundleId, string pTitle, TallenorUIWidgetData pUiData, string pUiPreviewTexture, TallenorStoreProductItemContentBaseData[] pContents)
		{
			mPrefix = pPrefix;
			mBundleId = pBundleId;
			mTitle = pTitle;
			mUiData = pUiData;
			mUiPreviewTexture = pUiPreviewTexture;
			mContents = pContents;
		}

		public string ProductId
		{
			get { return mPrefix + mBundleId; }
		}

		public string Title
		{
			get { return mTitle; }
		}

		public string UiPreviewTexture
		{
			get { return mUiPreviewTexture; }
		}

		// Empty until the app store reports the product.
		public string Price { get; set; }
		public string CurrencySymbol { get; set; }

		// Owned when every content is.
		public bool IsContentsObtained
		{
			get
			{
				foreach (TallenorStoreProductItemContentBaseData content in mContents) {
					if (!content.IsObtained()) {
						return false;
					}
				}
				return true;
			}
		}

		public void ObtainContents(bool pIsPurchasedNew)
		{
			foreach (TallenorStoreProductItemContentBaseData content in mContents) {
				content.Obtain(pIsPurchasedNew);
			}
		}
	}
}
