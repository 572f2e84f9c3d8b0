/*
 * Builds the Soomla store catalog from a StoreConfigVO by merging offers persisted on earlier
 * runs, static config offers and runtime-configured offers, then writes the merged sets back to
 * GenericDataStore. The constructor does all the work; the getters only read the lists it filled.
 * The stored version starts at config.Version and is raised by one whenever a merge meets an
 * unreadable cached offer, a cached offer without ItemId, or a new or changed offer. Offers
 * without an ItemId are dropped from every list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;

public class ClientStoreAssets : IStoreAssets
{
	/// <summary>
	/// Same string as the id passed to COINS_CURRENCY; every currency pack grants coins of this id.
	/// </summary>
	public const string COIN_CURRENCY_ID = "currency_coin";

	/// <summary>
	/// Runtime config keys with these prefixes define offers; the rest of the key is the offer id,
	/// so "CoinOffers.small" yields offer id "small".
	/// </summary>
	private static readonly string RUNTIME_VCP_PREFIX = "CoinOffers.";
	private static readonly string RUNTIME_CONSUMABLES_PREFIX = "Consumables.";
	private static readonly string VERSION_KEY = "ClientStore.Version";
	private static readonly string OFFER_DB_KEY = "ClientStore.OfferDB";
	private static readonly string CONSUMABLES_DB_KEY = "ClientStore.ConsumablesDB";

	public static VirtualCurrency COINS_CURRENCY =
			new VirtualCurrency("Coins", string.Empty, "currency_coin");
			
	public StoreConfigVO Config { get; private set; }

	private int version;

	public ClientStoreAssets(StoreConfigVO config)
	{
		Config = config;
		// The stored value is read back as an int; on first run the config version is used.
		version = (int)PlayerSingleton.Get<GenericDataStore>().GetData(VERSION_KEY, Config.Version);

		bool crossedVersionBump = false;

		// resolve static offers and runtime ones, then apply predefined logic for merging the two lists together 
		// to create our functional offer list: runtime offers override static offers, and for runtime offers, we 
		// validate against the schema just as we could have for static ones.  If a payment offer is missing a 
		// ItemID (no cost configured in local) then its considered to be unusable and is not returned 
		// from GetOfferByItemID or GetOfferByID
		crossedVersionBump |= InitializeVirtualCurrencyPacks(config);
		// Bitwise |= on bool does not short-circuit, so both initializers always run and fill
		// their lists.
		crossedVersionBump |= InitializeConsumables(config);

		nonConsumableItems = new List<LifetimeVG>();
		// Non-consumables are rebuilt from config each time; they are not persisted and never
		// raise the version.
		foreach (var offer in config.NonConsumableOffers.Where(x => !string.IsNullOrEmpty(x.ItemId)))
		{
			nonConsumableItems.Add(new LifetimeVG(offer.Title, offer.Description, offer.ItemId, new PurchaseWithMarket(offer.ItemId, offer.Cost)));
		}

		deprecatedNonConsumableItems = new List<LifetimeVG>();
		foreach (var offer in config.DeprecatedNonConsumableOffers.Where(x => !string.IsNullOrEmpty(x.ItemId)))
		{
			deprecatedNonConsumableItems.Add(new LifetimeVG(offer.Title, offer.Description, offer.ItemId, new PurchaseWithMarket(offer.ItemId, offer.Cost)));
		}

		if (crossedVersionBump)
		{
			// Only one increment per construction, however many offers changed: stored version 3
			// with two new offers becomes 4.
			version += 1;
		}

		PlayerSingleton.Get<GenericDataStore>().SetData(VERSION_KEY, version);
	}

	public PaymentOffer GetOfferById(string offerId)
	{
		// Null before the offers are built or when nothing matches; only offers with an ItemId are
		// searched.
		return paymentOffers == null ? null : paymentOffers.FirstOrDefault(x => string.Equals(x.OfferId, offerId));
	}

	public PaymentOffer GetOfferByItemId(string itemId)
	{
		return paymentOffers == null ? null : paymentOffers.FirstOrDefault(x => string.Equals(x.ItemId, itemId));
	}

	public ConsumableOffer GetConsumableById(string offerId)
	{
		return consumables == null ? null : consumables.FirstOrDefault(x => string.Equals(x.OfferId, offerId));
	}

	public ConsumableOffer GetConsumableByItemId(string itemId)
	{
		return consumables == null ? null : consumables.FirstOrDefault(x => string.Equals(x.ItemId, itemId));
	}

	public PurchasableVirtualItem GetItemByItemId(string itemID)
	{
		// Searches currency packs, consumables, non-consumables, then deprecated items; if an id
		// repeats, the first list wins.
		foreach (var pair in virtualCurrencyPacks)
		{
			if (pair.ItemId == itemID)
				return pair;
		}

		foreach (var pair in virtualGoods)
		{
			if (pair.ItemId == itemID)
				return pair;
		}

		foreach (var pair in nonConsumableItems)
		{
			if (pair.ItemId == itemID)
				return pair;
		}

		foreach (var pair in deprecatedNonConsumableItems)
		{
			if (pair.ItemId == itemID)
				return pair;
		}

		return null;
	}

	private IList<PaymentOffer> paymentOffers;
	private IList<ConsumableOffer> consumables;
	private List<VirtualCurrencyPack> virtualCurrencyPacks;
	private List<VirtualGood> virtualGoods;
	private List<LifetimeVG> nonConsumableItems;
	private List<LifetimeVG> deprecatedNonConsumableItems;

	public int GetVersion()
	{
		return version;
	}

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[] { COINS_CURRENCY };
	}

	public VirtualGood[] GetGoods()
	{
		return virtualGoods.ToArray();
	}

	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[0];
	}

	public LifetimeVG[] GetNonConsumableItems()
	{
		// Deprecated items are still reported to the store, while ClientStore ignores purchases of
		// them.
		IEnumerable<LifetimeVG> enumerable = nonConsumableItems;
		enumerable = enumerable.Concat(deprecatedNonConsumableItems);
		return enumerable.ToArray();
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return virtualCurrencyPacks.ToArray();
	}

	private bool InitializeVirtualCurrencyPacks(StoreConfigVO config)
	{
		// VCP merge logic function.  Runs in two rounds, first of which is the persisted offers

		bool crossedVersionBump = false;
		// Keyed by OfferId with later writes winning, so runtime offers override config offers,
		// which override cached ones.
		var dictionary = new Dictionary<string, PaymentOffer>();

		var cachedData = PlayerSingleton.Get<GenericDataStore>().GetData(OFFER_DB_KEY, null) as Dictionary<string, object> ?? new Dictionary<string, object>();
		foreach (var item in cachedData)
		{
			try
			{
				var offer = new PaymentOffer();
				offer.Deserialize(item.Key, item.Value);
				if (!string.IsNullOrEmpty(offer.ItemId))
				{
					dictionary[offer.OfferId] = offer;
				}
				else
				{
					// A cached offer without ItemId is dropped and forces a version bump.
					crossedVersionBump = true;
				}
			}
			catch (Exception ex)
			{
				crossedVersionBump = true;
				Debug.LogException(ex);
			}
		}

		foreach (var offer in config.Offers.Concat(GetRuntimeVCOffers()).Where(x => !string.IsNullOrEmpty(x.ItemId)))
		{
			// Bumps when the offer id is new or its ItemId differs: cached "small" with item a,
			// then config "small" with item b. Cached offers missing from config are kept and
			// cause no bump.
			crossedVersionBump |= (!dictionary.ContainsKey(offer.OfferId) || dictionary[offer.OfferId].ItemId != offer.ItemId);
			dictionary[offer.OfferId] = offer;
		}

		virtualCurrencyPacks = new List<VirtualCurrencyPack>();
		paymentOffers = new List<PaymentOffer>();
		// The cached dictionary is reused as output: cleared, then refilled so storage holds
		// exactly the merged offers.
		cachedData.Clear();

		foreach (var value in dictionary.Values)
		{
			virtualCurrencyPacks.Add(PaymentOfferToVCPack(value));
			paymentOffers.Add(value);
			cachedData.Add(value.OfferId, value.Serialize());
		}

		PlayerSingleton.Get<GenericDataStore>().SetData(OFFER_DB_KEY, cachedData);

		return crossedVersionBump;
	}

	private IEnumerable<PaymentOffer> GetRuntimeVCOffers()
	{
		// reference sheet-configured offers by the Label
		var runtimeOffers = PlayerSingleton.Get<RuntimeConfiguration>().ModifiedValues.Where(x => x.Key.StartsWith(RUNTIME_VCP_PREFIX));
		foreach (var kvp in runtimeOffers)
		{
			var offerId = kvp.Key.Substring(RUNTIME_VCP_PREFIX.Length);
			PaymentOffer result = null;
			try
			{
				result = new PaymentOffer();
				// The runtime value is a JSON string parsed with MiniJSON before PaymentOffer
				// reads it.
				result.Deserialize(offerId, AmplitudeNS.MiniJSON.Json.Deserialize(kvp.Value));
			}
			catch (ArgumentException)
			{
				// not much to do; skip the field and ignore the exception.
				Debug.LogError(string.Format("Bad runtime payment offer <{0}>: Missing fields", offerId));
				// A failed entry is logged and skipped; the remaining runtime offers are still
				// yielded.
				result = null;
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("Bad runtime payment offer <{0}>: Invalid JSON", offerId));
				Debug.LogException(ex);
				result = null;
			}
			if (result != null)
			{
				yield return result;
			}
		}
		yield break;
	}

	/// <summary>
	/// Same merge as InitializeVirtualCurrencyPacks, applied to consumables under
	/// CONSUMABLES_DB_KEY.
	/// </summary>
	private bool InitializeConsumables(StoreConfigVO config)
	{
		bool crossedVersionBump = false;
		var dictionary = new Dictionary<string, ConsumableOffer>();

		var cachedData = PlayerSingleton.Get<GenericDataStore>().GetData(CONSUMABLES_DB_KEY, null) as Dictionary<string, object> ?? new Dictionary<string, object>();
		foreach (var item in cachedData)
		{
			try
			{
				var offer = new ConsumableOffer();
				offer.Deserialize(item.Key, item.Value);
				if (!string.IsNullOrEmpty(offer.ItemId))
				{
					dictionary[offer.OfferId] = offer;
				}
				else
				{
					crossedVersionBump = true;
				}
			}
			catch (Exception ex)
			{
				crossedVersionBump = true;
				Debug.LogException(ex);
			}
		}

		// Runtime consumables are concatenated last, so they override static consumables with the
		// same OfferId.
		foreach (var offer in config.ConsumableOffers.Concat(GetRuntimeConsumables()).Where(x => !string.IsNullOrEmpty(x.ItemId)))
		{
			crossedVersionBump |= (!dictionary.ContainsKey(offer.OfferId) || dictionary[offer.OfferId].ItemId != offer.ItemId);
			dictionary[offer.OfferId] = offer;
		}

		virtualGoods = new List<VirtualGood>();
		consumables = new List<ConsumableOffer>();
		cachedData.Clear();

		foreach (var value in dictionary.Values)
		{
			virtualGoods.Add(ConsumableOfferToVirtualGood(value));
			consumables.Add(value);
			cachedData.Add(value.OfferId, value.Serialize());
		}

		PlayerSingleton.Get<GenericDataStore>().SetData(CONSUMABLES_DB_KEY, cachedData);

		return crossedVersionBump;
	}

	private IEnumerable<ConsumableOffer> GetRuntimeConsumables()
	{
		// reference sheet-configured offers by the Label
		var runtimeOffers = PlayerSingleton.Get<RuntimeConfiguration>().ModifiedValues.Where(x => x.Key.StartsWith(RUNTIME_CONSUMABLES_PREFIX));
		foreach (var kvp in runtimeOffers)
		{
			var offerId = kvp.Key.Substring(RUNTIME_CONSUMABLES_PREFIX.Length);
			ConsumableOffer result = null;
			try
			{
				result = new ConsumableOffer();
				result.Deserialize(offerId, AmplitudeNS.MiniJSON.Json.Deserialize(kvp.Value));
			}
			catch (ArgumentException)
			{
				// not much to do; skip the field and ignore the exception.
				Debug.LogError(string.Format("Bad runtime consumable offer <{0}>: Missing fields", offerId));
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("Bad runtime consumable offer <{0}>: Invalid JSON", offerId));
				Debug.LogException(ex);
				result = null;
			}
			if (result != null)
			{
				yield return result;
			}
		}

		yield break;
	}

	private VirtualCurrencyPack PaymentOfferToVCPack(PaymentOffer offer)
	{
		// The pack adds offer.Coins of the coin currency and is priced through the market at
		// offer.Cost under the offer's ItemId.
		return new VirtualCurrencyPack(offer.Title, offer.Description, offer.ItemId, offer.Coins, COIN_CURRENCY_ID, new PurchaseWithMarket(offer.ItemId, offer.Cost));
	}

	private VirtualGood ConsumableOfferToVirtualGood(ConsumableOffer offer)
	{
		// Consumables become single-use goods bought through the market with the same item id.
		return new SingleUseVG(offer.Title, offer.Description, offer.ItemId, new PurchaseWithMarket(offer.ItemId, offer.Cost));
	}
}
