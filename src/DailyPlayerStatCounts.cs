/*
 * Sends an economy stat bucketing the player's coin balance at most once per UTC calendar day,
 * checked whenever a screen transitions out. A seen flag records the last time stats were sent.
 */
using System;
using UnityEngine;

public class DailyPlayerStatCounts : MonoBehaviour {
	private const string DAILY_LOGIN_SEEN_FLAG = "DAILY_LOGIN_TIME";

	public int DailyCoinStepSize = 10000; // on-average, K out of N users will be categorized based on if they land on coin_bucket[int(floor(N/K))+1]

	void OnScreenTransitionOut() {
		var playerSeenFlags = PlayerSingleton.Get<SeenFlags>();
		var shouldSendStats = false;
		if (playerSeenFlags.HasSeen(DAILY_LOGIN_SEEN_FLAG)) {
			var previousTime = new DateTime(playerSeenFlags.LastSeen(DAILY_LOGIN_SEEN_FLAG), DateTimeKind.Utc);
			// Compares calendar dates, not elapsed time, so 23:59 and 00:01 the next day count as
			// different days.
			if (previousTime.Date < DateTime.UtcNow.Date) {
				shouldSendStats = true;
			}
		}
		else {
			shouldSendStats = true;
		}
		
		if (shouldSendStats) {
			PerformDailyStatCounts();
			// Marked only after sending, so the next check is suppressed until the UTC date
			// changes.
			playerSeenFlags.MarkSeen(DAILY_LOGIN_SEEN_FLAG);
		}
	}

	private void PerformDailyStatCounts() {
		CountDailyLoginCoins();
	}

	private void CountDailyLoginCoins() {
		var coinPurse = PlayerSingleton.Get<CoinPurse>();
		var coins = coinPurse.Coins;
		// Integer division: 25000 coins with a step of 10000 gives 2 + 1 = 3, reported as "0003".
		var bucketValue = (coins / DailyCoinStepSize) + 1;
		var categorization = bucketValue.ToString("D4"); // 4 digit buckets
		
		Stats.Count(CommonTaxonomy.ECONOMY, "coin_buckets", categorization);
	}
}
