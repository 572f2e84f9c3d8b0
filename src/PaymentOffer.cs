/*
 * Extends a consumable store offer with a coin amount, a percent-off figure and a stats
 * identifier, reading and writing them in the same dictionary the base offer uses.
 */
using System;
using System.Collections.Generic;
using Soomla.Store;

[Serializable]
public class PaymentOffer : ConsumableOffer {
	public int Coins;
	public int PercentOff;
	public string StatsIdentifier;

	public override void Deserialize(string offerId, object serialized) {
		base.Deserialize(offerId, serialized);
		var valueDict = serialized as Dictionary<string, object>;
		// Coins and stats identifier are required; an input without them, or one that is not a
		// dictionary, throws.
		if (valueDict == null || !valueDict.ContainsKey("stats-identifier") || !valueDict.ContainsKey("coins")) {
			throw new ArgumentException();
		}

		// Percent-off is optional and defaults to zero.
		this.PercentOff = valueDict.ContainsKey("percent-off") ? (int)valueDict["percent-off"] : 0;
		this.StatsIdentifier = (valueDict["stats-identifier"] as string);
		this.Coins = (int)valueDict["coins"];
	}

	public override object Serialize() {
		var serialized = base.Serialize() as Dictionary<string, object>;
		serialized["percent-off"] = this.PercentOff;
		serialized["stats-identifier"] = this.StatsIdentifier;
		serialized["coins"] = this.Coins;
		return serialized;
	}
}
