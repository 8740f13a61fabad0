// Stand-in for the maker's billing library (ZenmeNia.StoreLib), the app store's purchases. It is
// not rebuilt: every purchase answers unpaid and every restore answers with nothing, unless a
// test's own call (StoreTestControl, the test's part) pays a purchase; a paid product is then what
// a restore answers. The prices it reports come from its settings file, Billing/store_products.json
// beside it (copied to the output). Written from the game's calls; it answers at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ZenmeNia.StoreLib
{
	/// <summary>A product as the app store sells it.</summary>
	public class StoreProductInfo
	{
		public string productId;
		public string price;
		public string currencySymbol;
	}

	public static class StoreService
	{
		static Dictionary<string, string> sPrices;
		static string sCurrencySymbol;

		/// <summary>Answers with the products of the list that the settings file sells, each with its price.</summary>
		public static void RequestProductInfos(string[] productIds, Action<StoreProductInfo[]> callback)
		{
			LoadSettings();
			List<StoreProductInfo> infos = new List<StoreProductInfo>();
			foreach (string id in productIds)
				if (sPrices.ContainsKey(id)) infos.Add(new StoreProductInfo { productId = id, price = sPrices[id], currencySymbol = sCurrencySymbol });
			callback(infos.ToArray());
		}

		/// <summary>Answers whether the product was paid: only a product on sale that a test's call paid for.</summary>
		public static void Purchase(string productId, Action<bool> callback)
		{
			LoadSettings();
			bool paid = StoreTestControl.sPayNextPurchase && sPrices.ContainsKey(productId);
			StoreTestControl.sPayNextPurchase = false;
			if (paid) StoreTestControl.sPaidProducts.Add(productId);
			callback(paid);
		}

		/// <summary>Answers with the products paid for before.</summary>
		public static void RestorePurchases(Action<string[]> callback)
		{
			callback(new List<string>(StoreTestControl.sPaidProducts).ToArray());
		}

		static void LoadSettings()
		{
			if (sPrices != null) return;
			string path = Path.Combine(AppContext.BaseDirectory, "Billing", "store_products.json");
			using (JsonDocument settings = JsonDocument.Parse(File.ReadAllText(path)))
			{
				sCurrencySymbol = settings.RootElement.GetProperty("currencySymbol").GetString();
				sPrices = new Dictionary<string, string>();
				foreach (JsonProperty product in settings.RootElement.GetProperty("prices").EnumerateObject())
					sPrices[product.Name] = product.Value.GetString();
			}
		}
	}

	/// <summary>The test's part: nothing is paid unless a test says so.</summary>
	public static class StoreTestControl
	{
		internal static bool sPayNextPurchase;
		internal static readonly HashSet<string> sPaidProducts = new HashSet<string>();

		/// <summary>Nothing paid before, and the next purchase unpaid.</summary>
		public static void Reset()
		{
			sPayNextPurchase = false;
			sPaidProducts.Clear();
		}

		/// <summary>The next purchase (only that one) is paid.</summary>
		public static void PayNextPurchase() { sPayNextPurchase = true; }
	}
}
