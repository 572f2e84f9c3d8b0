/*
 * Sends every analytics event through Count, which merges the caller's fields with standard user
 * fields, derives level and sublevel, stamps a Unix timestamp, forwards the event to the plugin
 * and may log it. Initialize must run first: it records console logging, sets the user id and
 * sends the experiment event. It also subscribes to Stats.TrackedEconomy and sends the one-time
 * installation event and the start event. AttributeInstall serves as Adjust's attribution
 * delegate, and a coin purchase becomes a store log plus purchase and currency_add events.
 */
using PellaNo.Framework;
using PellaNo.Server;
using PellaNo.Server.Flags;
using Soomla.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds analytics events with standard player fields and sends them to the PellaNo plugin, which
/// is skipped in debug builds.
/// </summary>
public static class DralaNia {
	/// <summary>
	/// Unix epoch, used for the whole-second ts field and for the millisecond purchase time.
	/// </summary>
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	/// <summary>
	/// Persisted through SeenFlags, so the installation event and the attribution event each go out
	/// only once per install.
	/// </summary>
	private static readonly string INSTALL_FLAG = "dralania-installed";
	private static readonly string ATTRIBUTION_FLAG = "dralania-attributed";

	private static PellaNoAnalyticsPlugin ghPlugin;
	/// <summary>
	/// Read from the plugin even in debug builds, where the plugin itself is dropped, so events can
	/// still be logged to the console.
	/// </summary>
	private static bool debugMode;

	/// <summary>
	/// Fields for the deck in play: deck is its 1-based index, and ringo is the next level, capped
	/// at the deck total, e.g. 3 of 10 completed gives 4.
	/// </summary>
	public static IDictionary<string, object> StandardLevelFields
	{
		get
		{
			var progression = PlayerSingleton.Get<PlayerProgression>();
			return new Dictionary<string, object>
			{
				{ "deck", progression.GetDeckIndex(progression.currentDeck) + 1 },
				{ "deck_name", progression.currentDeck.deckName },
				{ "ringo", Mathf.Min(progression.GetNumCompletedLevels(progression.currentDeck.deckName) + 1, progression.currentDeck.levelTiers.Sum()) }
			};
		}
	}

	/// <summary>
	/// Same shape, but for the last unlocked deck, for use when no level is being played, such as
	/// at installation or start.
	/// </summary>
	public static IDictionary<string, object> StandardCardSelectFields
	{
		get {
			var progression = PlayerSingleton.Get<PlayerProgression>();
			var lastUnlockedDeck = progression.GetLastUnlockedDeck();
			return new Dictionary<string, object>
			{
				{ "deck", progression.GetDeckIndex(lastUnlockedDeck) + 1 },
				{ "deck_name", lastUnlockedDeck.deckName },
				{ "ringo", Mathf.Min(progression.GetNumCompletedLevels(lastUnlockedDeck.deckName) + 1, lastUnlockedDeck.levelTiers.Sum()) }
			};
		}
	}

	/// <summary>
	/// Chooses the in-play deck fields only when PersistentGameState holds a current state.
	/// </summary>
	public static IDictionary<string, object> AutoStandardLevelFields
	{
		get {
			return PlayerSingleton.Instance.GetComponent<PersistentGameState>().CurrentState != null
				? StandardLevelFields
				: StandardCardSelectFields;
		}
	}

	public static IDictionary<string, object> StandardUserFields
	{
		get
		{
			return new Dictionary<string, object>
			{
				{ "player_id", PlayerSingleton.Get<Identity>().InstallId },
				{ "session_id", PlayerSingleton.Get<PlayerStatistics>().ThisSession.SessionId },
				{ "coin_balance", PlayerSingleton.Get<CoinPurse>().Coins },
				{ "max_deck", PlayerSingleton.Get<PlayerProgression>().GetUnlockedDeckCount() },
				{ "version", CurrentBundleVersion.version }
			};
		}
	}

	public static void Initialize(PellaNoAnalyticsPlugin ghPlugin) {
		// debugMode is read before the plugin is cleared, so debug builds log events without
		// sending them.
		debugMode = ghPlugin != null && ghPlugin.debugMode;
		DralaNia.ghPlugin = Debug.isDebugBuild ? null : ghPlugin;
		if (DralaNia.ghPlugin != null) {
			ghPlugin.userId = PlayerSingleton.Get<Identity>().InstallId;
			ghPlugin.Init();
		}

		// Track Experiment
		TrackExperiment();

		// Track economy stuff
		Stats.TrackedEconomy += OnTrackedEconomy;

		// Track install event
		if (!PlayerSingleton.Get<SeenFlags>().HasSeen(INSTALL_FLAG))
		{
			PlayerSingleton.Get<SeenFlags>().MarkSeen(INSTALL_FLAG);
			Count("installation", "installation", null, null, StandardCardSelectFields.AddInl("step", "installation").AddInl("source", "-"));
		}

		// Start event
		Count("loading", "start", null, null, StandardCardSelectFields.AddInl("step", "start"));
	}

	public static void AttributeInstall(com.adjust.sdk.AdjustAttribution attribution)
	{
		if (!PlayerSingleton.Get<SeenFlags>().HasSeen(ATTRIBUTION_FLAG))
		{
			PlayerSingleton.Get<SeenFlags>().MarkSeen(ATTRIBUTION_FLAG);
			// Joins six attribution fields with commas and turns nulls into empty strings, so each
			// position stays fixed, e.g. "tok,,net,,,".
			var source = string.Join(",", new[] { attribution.trackerToken, attribution.trackerName, attribution.network, attribution.campaign, attribution.adgroup, attribution.creative }.Select(s => s ?? string.Empty).ToArray());
			Count("installation", "attribution", null, null, StandardCardSelectFields.AddInl("step", "attribution").AddInl("source", source));
		}
	}

	public static void Count(string eventName, IDictionary<string, object> fields = null) {
		Count(eventName, null, null, null, fields);
	}
	
	public static void Count(string eventName, string se1, string se2, string se3, IDictionary<string, object> fields = null) {
		// Empty or null sub-event names are sent as "-".
		se1 = string.IsNullOrEmpty(se1) ? "-" : se1;
		se2 = string.IsNullOrEmpty(se2) ? "-" : se2;
		se3 = string.IsNullOrEmpty(se3) ? "-" : se3;

		var allFields = new Dictionary<string, object>();

		// The caller's fields are merged before the standard user fields.
		allFields.Add(fields);
		allFields.Add(StandardUserFields);

		// Only events that carry deck get a level, which is total completed levels times 10, e.g.
		// 7 gives 70. sublevel copies ringo.
		if (!allFields.ContainsKey("level") && allFields.ContainsKey("deck"))
			allFields["level"] = PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() * 10;

		if (!allFields.ContainsKey("sublevel") && allFields.ContainsKey("ringo"))
			allFields["sublevel"] = allFields["ringo"];

		// ts is whole seconds since the Unix epoch, cast to int.
		allFields.Add("ts", (int)(DateTime.UtcNow - EPOCH).TotalSeconds);

		if (ghPlugin != null)
			ghPlugin.LogEvent(eventName, se1, se2, se3, allFields);

		if (debugMode)
			Debug.Log("GHStat: " + eventName + "; fields: " + logFields(allFields));
	}

	private static string logFields(IDictionary<string, object> fields)
	{
		return string.Join("; ", fields.Select(kvp => kvp.Key + ":" + (kvp.Value != null ? kvp.Value.ToString() : "null")).ToArray());
	}

	private static void TrackExperiment()
	{
		var experiments = Experiments.GetAllVariants();
		string testId = "none";
		int segment = -1;

		// With several experiments, the first id in the configured priority list that the player
		// belongs to wins. No list, or no match, leaves "none" and -1.
		if (experiments.Count > 1) {
			var priorities = PlayerSingleton.Get<RuntimeConfiguration>().GetStringSequence("GHBI.ExperimentPriorities", null);
			if (priorities != null) {
				string which = priorities.FirstOrDefault(experiments.ContainsKey);
				if (which != null)
				{
					testId = which;
					segment = experiments[which];
				}
			}
		} else if (experiments.Count == 1) {
			var e = experiments.First();
			testId = e.Key;
			segment = e.Value;
		}

		// The segment goes both into the second sub-event name and into a field.
		Count("experiment", testId, segment.ToString(), null, new Dictionary<string, object>(){
				{ "test_id", testId },
				{ "segment", segment }
		});
	}

	private static void OnTrackedEconomy(object sender, EventArgs e)
	{
		var purchaseArgs = e as Stats.TrackedEconomyEventArgs;
		if(purchaseArgs != null)
		{
			var item = purchaseArgs.Purchase.MarketItem;

			// The price string falls back to "$" plus Price, the order id to "-" and the currency
			// code to "USD".
			if (ghPlugin != null)
				ghPlugin.LogAndroidGoogleInAppPurchase("inapp", item.ProductId, !string.IsNullOrEmpty(item.MarketPriceAndCurrency) ? item.MarketPriceAndCurrency : "$" + item.Price, 
				                                       (long)(DateTime.UtcNow - EPOCH).TotalMilliseconds, purchaseArgs.Extras.ContainsKey("orderId") ? purchaseArgs.Extras["orderId"] : "-", !string.IsNullOrEmpty(item.MarketCurrencyCode) ? item.MarketCurrencyCode : "USD");

			// Only purchases with a coins extra produce purchase and currency_add events.
			if(purchaseArgs.Extras.ContainsKey("coins"))
			{
				var progress = PlayerSingleton.Get<PlayerStatistics>();
				var round = progress.ThisSession.RoundsPlayed;
				// Converts the price to cents, truncating toward zero, e.g. 2.50 gives 250.
				int priceInCents = (int)(item.Price * 100);
				// int.Parse throws if the coins extra is not an integer string.
				int quantity = int.Parse(purchaseArgs.Extras["coins"]);

				string orderId;
				// The order id is chosen in this order: token, then orderId, then purchaseToken,
				// otherwise "-".
				if (!purchaseArgs.Extras.TryGetValue("token", out orderId) && !purchaseArgs.Extras.TryGetValue("orderId", out orderId) && !purchaseArgs.Extras.TryGetValue("purchaseToken", out orderId))
					orderId = "-";

				// purchase event
				Count("purchase", item.ProductId, priceInCents.ToString(), "USD", AutoStandardLevelFields.AddInl("sku", item.ProductId).AddInl("amount", priceInCents).AddInl("currency", "USD").AddInl("round_id", round).AddInl("new_purchaser", !progress.Monetized).AddInl("payment_id", orderId).AddInl("item_quantity", quantity));

				// currency_add event
				Count("currency_add", round.ToString(), "coins", quantity.ToString(), StandardLevelFields.AddInl("round_id", round).AddInl("currency_name", "coins").AddInl("quantity", quantity).AddInl("source", "purchase"));
			}
		}
	}
}
