/*
 * Shared analytics taxonomy strings, plus formatted labels for the player's current deck and its
 * star position.
 */
using System.Linq;
using UnityEngine;

public static class CommonTaxonomy
{
	public static readonly string ADS = "ads";
	public static readonly string ANTE = "ante";
	public static readonly string BUY_COINS = "buy_coins";
	public static readonly string BUY_UI = "buy_ui";
	public static readonly string COINS_IN = "coins_in";
	public static readonly string COINS_OUT = "coins_out";
	public static readonly string FTUE = "ftue";
	public static readonly string GAMEPLAY = "gameplay";
	public static readonly string PROGRESSION = "progression";
	public static readonly string ECONOMY = "economy";
	public static readonly string SETTINGS_UI = "settings_ui";
	public static readonly string UI_ACTIONS = "ui_actions";
	public static readonly string W2E = "w2e";

	public static string CurrentDeckIndex
	{
		get
		{
			var progression = PlayerSingleton.Get<PlayerProgression>();
			var index = progression.GetDeckIndex(progression.currentDeck);
			// A negative index means the current deck was not found. Otherwise the index is shown
			// 1-based and zero-padded, e.g. index 0 gives "001".
			return index >= 0 ? (index + 1).ToString("D3") : "unknown";
		}
	}

	public static string CurrentDeckStarIndex
	{
		get
		{
			var progression = PlayerSingleton.Get<PlayerProgression>();
			// The next level to play is completed levels plus one, capped at the deck's total tier
			// count and padded to two digits. For example, 4 of 12 completed gives "05", and all
			// 12 completed stays "12".
			return Mathf.Min(progression.GetNumCompletedLevels(progression.currentDeck.deckName) + 1, progression.currentDeck.levelTiers.Sum()).ToString("D2");
		}
	}

	public static string CurrentDeckID
	{
		get { return "deck_" + CurrentDeckIndex; }
	}

	public static string CurrentDeckStar
	{
		get { return "star_" + CurrentDeckStarIndex; }
	}
}
