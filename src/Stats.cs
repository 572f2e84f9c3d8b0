/*
 * Static front end for game analytics: taxonomy parts are joined with colons into one event name,
 * and each event is sent with the current experiment variants set as its custom area, after which
 * the previous area is restored. Economy also raises TrackedEconomy so other trackers can report
 * the same purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Soomla.Store;

/// <summary>
/// Type-safe wrapper around the GA analytics API.
/// </summary>
public static class Stats
{
	/// <summary>
	/// Represents a tracked economy event.
	/// </summary>
	public class TrackedEconomyEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the purchase data.
		/// </summary>
		public PurchaseWithMarket Purchase { get; set; }
		/// <summary>
		/// Gets the extra Data Dictionary passed along with the event.  Null if the event had no extras.
		/// </summary>
		public IDictionary<string, string> Extras { get; set; }
	};

	/// <summary>
	/// Starts with an empty handler so it can be raised with no subscribers.
	/// </summary>
	public static event EventHandler TrackedEconomy = delegate { };

	public static readonly string TAXONOMY_DELIMITER = ":";

	public static readonly string CURRENCY_TYPE = "USD";

	public static bool LOG
	{
		get { return GA.SettingsGA.DebugMode; }
	}

	/// <summary>
	/// Returns the current area so callers can restore it; a null or empty area leaves the setting
	/// unchanged.
	/// </summary>
	private static string SetCustomArea(string area)
	{
		var previous = GA.SettingsGA.CustomArea;

		if (!string.IsNullOrEmpty(area))
		{
			GA.SettingsGA.SetCustomArea(area);
		}

		return previous;
	}

	public static void Count(params string[] taxonomy)
	{
		// E.g. Count("buy", "swrve_msg", "sku") sends "buy:swrve_msg:sku".
		string tax = string.Join(TAXONOMY_DELIMITER, taxonomy);

		var experimentVariants = Experiments.GetAllVariants();
		var variantReport = Experiments.FormatVariantsReport(experimentVariants);

		if (LOG)
		{
			Debug.Log("DESIGN [area: " + variantReport + ", taxonomy: " + tax + "]");
		}

		var previousArea = SetCustomArea(variantReport);
		GA.API.Design.NewEvent(tax);
		GA.SettingsGA.SetCustomArea(previousArea);
	}

	public static void Count(float value, params string[] taxonomy)
	{
		string tax = string.Join(TAXONOMY_DELIMITER, taxonomy);

		var experimentVariants = Experiments.GetAllVariants();
		var variantReport = Experiments.FormatVariantsReport(experimentVariants);

		if (LOG)
		{
			Debug.Log("DESIGN [area: " + variantReport + ", value: " + value + ", taxonomy: " + tax + "]");
		}

		var previousArea = SetCustomArea(variantReport);
		GA.API.Design.NewEvent(tax, value);
		GA.SettingsGA.SetCustomArea(previousArea);
	}

	public static void Economy(PurchasableVirtualItem item, IDictionary<string, string> extras, params string[] taxonomy)
	{
		// Only market purchases are tracked; items with any other purchase type are ignored.
		var purchaseType = item.PurchaseType as PurchaseWithMarket;

		if (purchaseType != null)
		{
			TrackGAEconomy(purchaseType.MarketItem.Price, taxonomy);
			
            // Raised with a null sender after the GA event; the player is then flagged as having
            // spent money.
            TrackedEconomy(null, new TrackedEconomyEventArgs { Purchase = purchaseType, Extras = extras });

            PlayerSingleton.Get<PlayerStatistics>().Monetized = true;
		}
	}

    private static void TrackGAEconomy(double cost, string[] taxonomy)
    {
        string tax = string.Join(TAXONOMY_DELIMITER, taxonomy);

        var experimentVariants = Experiments.GetAllVariants();
        var variantReport = Experiments.FormatVariantsReport(experimentVariants);

        if (LOG)
        {
            Debug.Log("ECONOMY [area: " + variantReport + ", cost (USD): " + cost + ", taxonomy: " + tax + "]");
        }

        var previousArea = SetCustomArea(variantReport);
        // Cost goes in as whole cents, so a price of 2.5 is sent as 250.
        GA.API.Business.NewEvent(tax, CURRENCY_TYPE, (int)(cost * 100));
        GA.SettingsGA.SetCustomArea(previousArea);
    }
}
