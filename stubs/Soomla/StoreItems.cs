// Stand-in for the Soomla store item model: the virtual item, purchase-type and market-item classes the game's store assets build.
using System;

namespace Soomla.Store
{
	public class VirtualItem
	{
		public VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ItemId { get; private set; }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}
	}

	/// <summary>
	/// Empty here; the real category holds a name and the ids of its goods.
	/// </summary>
	public class VirtualCategory
	{
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
			if (purchaseType != null)
			{
				purchaseType.AssociatedItem = this;
			}
		}

		public PurchaseType PurchaseType { get; private set; }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		public int CurrencyAmount { get; private set; }
		public string CurrencyItemId { get; private set; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class EquippableVG : LifetimeVG
	{
		public EquippableVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class UpgradeVG : LifetimeVG
	{
		public UpgradeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public abstract class PurchaseType
	{
		public PurchasableVirtualItem AssociatedItem { get; set; }
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public PurchaseWithMarket(string productId, decimal price)
		{
			MarketItem = new MarketItem(productId, (double)price);
		}

		public MarketItem MarketItem { get; private set; }
	}

	public class MarketItem
	{
		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}

		public string ProductId { get; private set; }
		public double Price { get; private set; }
		/// <summary>Filled by the market's price query; the stand-in has none, so it stays null.</summary>
		public string MarketPriceAndCurrency { get; set; }
		/// <summary>
		/// Also stays null here, as no market query fills it.
		/// </summary>
		public string MarketCurrencyCode { get; set; }
	}

	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
		LifetimeVG[] GetNonConsumableItems();
	}
}
