/*
 * Store button that shows the price and title of its product data. Assigning StoreProductData
 * refreshes both labels. When the price label is unassigned, Init finds the labels by name, and
 * Depth keeps the labels one level above the button. GameStoreProductItemData adds a title shown
 * once the product is owned.
 */
using UnityEngine;

using RenreRia.GlobalCommon;

public class GameUIStoreProductSpriteButton : TallenorUISpriteButton
{
	public UILabel priceLabel;
	public UILabel titleLabel;
	public GameStoreProductId storeProductId;

	private TallenorStoreProductItemData mProductData;

	// ---------------
	// public properties
	// ---------------
	
	// [SET][GET] StoreProductData
	public TallenorStoreProductItemData StoreProductData 
	{
		get 
		{
			return mProductData;
		}
		
		set 
		{
			mProductData = value;
			
			// Update price label text
			UpdatePriceLabel();
		}
	}
	
	// ---------------
	// public methods
	// ---------------
	
	// Update priceLabel's text
	public void UpdatePriceLabel() 
	{
		// Without data or a price label nothing is updated, and that includes the title.
		if (mProductData == null) 
		{
			return;
		}
		
		if (priceLabel == null) 
		{
			return;
		}
		
		// An owned product shows the localized unlocked text, an empty price shows nothing, and
		// otherwise symbol and price are joined, e.g. "$" and "0.99" give "$0.99".
		if (mProductData.IsContentsObtained) 
		{
			priceLabel.text = Localization.Get("txt_store_product_unlocked");
		}
		else if (string.IsNullOrEmpty(mProductData.Price)) 
		{
			priceLabel.text = string.Empty;
		} 
		else 
		{
			priceLabel.text = mProductData.CurrencySymbol + mProductData.Price;
		}
		
		if (titleLabel != null) 
		{
			string title = Localization.Get(mProductData.Title);
			
			// For an owned GameStoreProductItemData whose obtained title localizes to a non-empty
			// string, the price label is hidden and the title is centered at the local origin. The
			// UILocalize key is also switched so re-localization keeps the obtained title.
			if (mProductData.IsContentsObtained && mProductData is GameStoreProductItemData) 
			{
				GameStoreProductItemData itemData = (GameStoreProductItemData)mProductData;
				string obtainedTitle = Localization.Get(itemData.obtainedTitle);
				if (!string.IsNullOrEmpty(obtainedTitle)) 
				{
					priceLabel.gameObject.SetActive(false);
					titleLabel.GetComponent<UILocalize>().key = itemData.obtainedTitle;
					titleLabel.alignment = NGUIText.Alignment.Center;
					titleLabel.transform.localPosition = Vector3.zero;
					title = obtainedTitle;
					titleLabel.text = title;
					titleLabel.MakePixelPerfect();
				}
			}
			
			titleLabel.text = title;
		}
	}
	
	// ---------------
	// overriding TallenorControl methods
	// ---------------
	
	// [SET][GET] Depth
	public override int Depth 
	{
		get { return base.Depth; }
		set 
		{
			base.Depth = value;
			
			if (priceLabel != null) 
			{
				// Both labels go one depth above the button so they draw over it.
				priceLabel.depth = value + 1;
			}
			
			if (titleLabel != null) 
			{
				titleLabel.depth = value + 1;
			}
		}
	}
	
	// ---------------
	// overriding TallenorUIControl methods
	// ---------------
	
	// [SET] UiAtlas
	public UIAtlas UiAtlas 
	{
		set 
		{
			target.atlas = value;
		}
	}
	
	// ---------------
	// overriding TallenorBehaviour methods
	// ---------------
	
	// Initialize
	protected override void Init() 
	{
		base.Init();
		
		// The search runs only when the price label is unassigned. The first label whose lowercase
		// name contains "price" becomes the price label, and a name containing both words goes to
		// price. A title label is assigned only if none was set.
		if (priceLabel == null) 
		{
			UILabel[] labels = GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labels) 
			{
				string lowerName = label.name.ToLower();

				if (priceLabel == null && lowerName.Contains("price")) 
				{
					priceLabel = label;
				} 
				else if (titleLabel == null && lowerName.Contains("title")) 
				{
					titleLabel = label;
				}
			}
		}
	}
}

/// <summary>
/// Store product data that adds obtainedTitle, a localization key that UpdatePriceLabel uses once
/// the contents are obtained.
/// </summary>
class GameStoreProductItemData : TallenorStoreProductItemData {
	public string obtainedTitle;
	
	public GameStoreProductItemData(
		string pPrefix,
		string pBundleId,
		string pTitle,
		TallenorUIWidgetData pUiData,
		string pUiPreviewTexture,
		TallenorStoreProductItemContentBaseData[] pContents,
		string pObtainedTitle)
		: base(pPrefix, pBundleId, pTitle, pUiData, pUiPreviewTexture, pContents) {
		
		obtainedTitle = pObtainedTitle;
	}
}
