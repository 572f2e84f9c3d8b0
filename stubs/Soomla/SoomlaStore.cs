// Stand-in for Soomla's store: billing answers unpaid (purchases are cancelled) unless a test sets TestPays; restores deliver TestRestoredItemIds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		/// <summary>Test switch: when true a purchase is paid and delivered with a receipt; otherwise it is cancelled.</summary>
		public static bool TestPays = false;

		/// <summary>Test switch: item ids that the next restores report as owned (none by default).</summary>
		public static List<string> TestRestoredItemIds = new List<string>();

		private static int orderCount;

		public static void Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetAssets(storeAssets);
			Debug.Log("Soomla stand-in: store initialized, version " + storeAssets.GetVersion());
			StoreEvents.OnSoomlaStoreInitialized();
		}

		public static void RestoreTransactions()
		{
			Debug.Log("Soomla stand-in: restoring transactions: " + string.Join(", ", TestRestoredItemIds.ToArray()));
			StoreEvents.OnRestoreTransactionsStarted();
			foreach (string itemId in TestRestoredItemIds.ToList())
			{
				PurchasableVirtualItem item = StoreInfo.GetPurchasableItem(itemId);
				if (item != null)
				{
					Deliver(item, string.Empty);
				}
			}
			StoreEvents.OnRestoreTransactionsFinished(true);
		}

		internal static void BuyWithMarket(PurchasableVirtualItem item, string payload)
		{
			StoreEvents.OnMarketPurchaseStarted(item);
			// The outcome comes from TestPays and every event is raised before BuyItem returns;
			// the real store opens the market's billing flow and reports back later.
			if (!TestPays)
			{
				Debug.Log("Soomla stand-in: purchase of " + item.ItemId + " cancelled (billing unpaid)");
				StoreEvents.OnMarketPurchaseCancelled(item);
				return;
			}

			Debug.Log("Soomla stand-in: purchase of " + item.ItemId + " paid");
			Deliver(item, payload);
		}

		/// <summary>
		/// Raises the market purchase with a receipt, gives the item, then reports it purchased.
		/// </summary>
		private static void Deliver(PurchasableVirtualItem item, string payload)
		{
			orderCount++;
			var market = item.PurchaseType as PurchaseWithMarket;
			string productId = market != null ? market.MarketItem.ProductId : item.ItemId;
			string orderId = "standin-order-" + orderCount;
			string token = "standin-token-" + orderCount;
			var receipt = new Dictionary<string, object>
			{
				{ "orderId", orderId },
				{ "productId", productId },
				{ "developerPayload", payload },
				{ "purchaseToken", token },
				{ "purchaseState", 0 }
			};
			// The receipt JSON is built here and the signature is a fixed string; on the real
			// store both come from Google Play, which signs the receipt.
			var extras = new Dictionary<string, string>
			{
				{ "orderId", orderId },
				{ "token", token },
				{ "originalJson", AmplitudeNS.MiniJSON.Json.Serialize(receipt) },
				{ "signature", "standin-signature" }
			};

			StoreEvents.OnMarketPurchase(item, payload, extras);
			StoreInventory.Give(item);
			StoreEvents.OnItemPurchased(item, payload);
		}
	}

	public static class StoreInventory
	{
		private static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static void BuyItem(string itemId, string payload)
		{
			PurchasableVirtualItem item = StoreInfo.GetPurchasableItem(itemId);
			if (item == null)
			{
				Debug.LogError("Soomla stand-in: no purchasable item " + itemId);
				StoreEvents.OnUnexpectedErrorInStore("No purchasable item with id " + itemId);
				return;
			}

			StoreEvents.OnItemPurchaseStarted(item);
			SoomlaStore.BuyWithMarket(item, payload);
		}

		/// <summary>The balance of a currency or good (0 when never given).</summary>
		public static int GetItemBalance(string itemId)
		{
			int balance;
			return balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		internal static void Give(PurchasableVirtualItem item)
		{
			var pack = item as VirtualCurrencyPack;
			if (pack != null)
			{
				int balance = Add(pack.CurrencyItemId, pack.CurrencyAmount);
				VirtualCurrency currency = StoreInfo.GetCurrency(pack.CurrencyItemId);
				if (currency != null)
				{
					StoreEvents.OnCurrencyBalanceChanged(currency, balance, pack.CurrencyAmount);
				}
				return;
			}

			var good = item as VirtualGood;
			if (good != null)
			{
				int amount = good is LifetimeVG && GetItemBalance(good.ItemId) > 0 ? 0 : 1;
				int balance = Add(good.ItemId, amount);
				StoreEvents.OnGoodBalanceChanged(good, balance, amount);
			}
		}

		private static int Add(string itemId, int amount)
		{
			int balance = GetItemBalance(itemId) + amount;
			balances[itemId] = balance;
			return balance;
		}
	}

	public static class StoreInfo
	{
		private static IStoreAssets assets;

		public static List<VirtualCurrencyPack> CurrencyPacks
		{
			get { return assets != null ? assets.GetCurrencyPacks().ToList() : new List<VirtualCurrencyPack>(); }
		}

		internal static void SetAssets(IStoreAssets storeAssets)
		{
			assets = storeAssets;
		}

		internal static PurchasableVirtualItem GetPurchasableItem(string itemId)
		{
			if (assets == null)
			{
				return null;
			}

			IEnumerable<PurchasableVirtualItem> items = assets.GetCurrencyPacks().Cast<PurchasableVirtualItem>()
				.Concat(assets.GetGoods())
				.Concat(assets.GetNonConsumableItems());
			return items.FirstOrDefault(x => x.ItemId == itemId);
		}

		internal static VirtualCurrency GetCurrency(string itemId)
		{
			return assets == null ? null : assets.GetCurrencies().FirstOrDefault(x => x.ItemId == itemId);
		}
	}
}
