using UnityEngine;
using System;

public class AdjustEconomyTracker : MonoBehaviour
{
	private void Start()
	{
		Stats.TrackedEconomy += OnTrackedEconomy;
	}
	
	/// <summary>
	/// Only purchase events of type Stats.TrackedEconomyEventArgs are reported; any other event
	/// args are ignored.
	/// </summary>
	private void OnTrackedEconomy(object sender, EventArgs e)
	{
		var purchaseArgs = e as Stats.TrackedEconomyEventArgs;
		if (purchaseArgs != null)
		{
			var item = purchaseArgs.Purchase.MarketItem;

			// Stats.Economy marks the player monetized only after this event, so this is the first sale.
			if (!PlayerSingleton.Get<PlayerStatistics>().Monetized)
				AdjustAnalytics.Instance.SendEvent("first_time_sale_count");

			// The price is reported as USD regardless of the store's local currency.
			AdjustAnalytics.Instance.SendEconomyEvent("sale_count", item.Price, "USD", null, null);
		}
	}
}
