/*
 * Forwards each tracked economy event that carries extras to Google Analytics as a single IAP item
 * in USD, subscribing to the static Stats event in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;
using System;

/// <summary>
/// Tracks economy events of the form Stats.Economy(item, extras, taxonomy);
/// </summary>
public class GoogleAnalyticsEconomyTracker : MonoBehaviour
{
	void Start()
	{
		Stats.TrackedEconomy += OnTrackedEconomy;
	}

	void OnDestroy()
	{
		Stats.TrackedEconomy -= OnTrackedEconomy;
	}

	void OnTrackedEconomy(object sender, System.EventArgs e)
	{
		Stats.TrackedEconomyEventArgs args = e as Stats.TrackedEconomyEventArgs;

		if (args != null && args.Extras != null)
		{
			string transactionIdentifier;
			// The transaction id is taken from orderId, else transactionIdentifier, else token,
			// else a fresh GUID.
			if (!args.Extras.TryGetValue("orderId", out transactionIdentifier))
			{
				if (!args.Extras.TryGetValue("transactionIdentifier", out transactionIdentifier))
				{
					if (!args.Extras.TryGetValue("token", out transactionIdentifier))
					{
						transactionIdentifier = Guid.NewGuid().ToString();
					}
				}
			}

			GoogleAnalyticsV4.instance.LogItem(
				transactionIdentifier,
				args.Purchase.AssociatedItem.Name,
				args.Purchase.MarketItem.ProductId,
				"IAP",
				args.Purchase.MarketItem.Price,
				1L,
				"USD");
		}
	}
}
