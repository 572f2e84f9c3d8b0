/*
 * Plays Classic rounds from the lobby to check what happens when the spins run out: the
 * progressive pack price, the buy-coins dialog, the watch-an-ad pack and its gates, and the pot
 * shown on cashing out. It also covers how quit, restart and a met pattern end a round, the
 * interstitial gates, and the level cap and deck unlock that a win rests on. PlayFromLobby applies
 * key/value config pairs while the lobby boots with Classic at four levels, then starts a round.
 * RunOutOfSpins and Shown let a test empty the spins and read the single banner that appears.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a round: running out of spins (buy a pack, watch an ad, cash out), restart after a
/// loss or with the pattern done, the restart interstitial; and the progression rules a win rests on.
/// </summary>
public class RoundEndTests : WorldTest
{
    private static GameStateManager Round { get { return World.Round; } }

    /// <summary>The lobby with Classic at four levels (past the ad gates), then a Classic round.</summary>
    private void PlayFromLobby(int coins, params string[] config)
    {
        // Config arrives as key, value pairs and is set in the boot callback, so the round reads
        // it from the start.
        BootToLobby(coins, cards =>
        {
            for (int i = 0; i < config.Length; i += 2)
            {
                Get<RuntimeConfiguration>().SetValue(config[i], config[i + 1]);
            }
        }, 4);
        Play();
    }

    private static void Play()
    {
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(5);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
    }

    /// <summary>Uses up the spins left without spinning; the game then flips in its paid options.</summary>
    private static void RunOutOfSpins()
    {
        // Taking away the adjusted spins leaves none. activateButtons then lets the round react as
        // if the last spin were used.
        Round.State.RemainingSpins -= Round.AdjustedSpins;
        Round.activateButtons();
        EngineHost.Run(1);
    }

    private static BannerController Shown
    {
        // Single asserts that exactly one banner is showing.
        get { return Round.Banners.Entries.Select(e => e.Banner).Single(b => b.IsShowing); }
    }

    [Fact]
    public void OutOfSpinsAPackCostsTheNextProgressiveStepAndGivesItsSpins()
    {
        // The listed costs are stepped through, and the last repeats: 100, then 250, then 250
        // again.
        PlayFromLobby(1000, "Spins.ProgressivePackCosts", "100,250");
        int coins = Get<CoinPurse>().Coins;
        foreach (int cost in new[] { 100, 250, 250 })
        {
            RunOutOfSpins();
            Assert.Equal("PreWinPaidBanner", Shown.name);
            Assert.Equal("for " + cost + " coins", EngineHost.Find("CostText").GetComponent<TextMesh>().text);
            Click("BuySpinsButton", 2);
            coins -= cost;
            Assert.Equal(coins, Get<CoinPurse>().Coins);
            // Each bought pack gives five spins.
            Assert.Equal(5, Round.AdjustedSpins);
            Assert.True(EngineHost.Find("SpinButton").GetComponent<Button>().Clickable);
        }
    }

    [Fact]
    public void APackTooDearForThePurseShowsNoCoinsAndOpensTheBuyCoinsDialog()
    {
        // After the 100 ante the purse holds 200, less than a pack costs.
        PlayFromLobby(300);
        RunOutOfSpins();
        Click("BuySpinsButton", 3);
        // No coins were taken, and no spins were given.
        Assert.Equal(200, Get<CoinPurse>().Coins);
        Assert.Equal(0, Round.AdjustedSpins);
        Assert.Contains(EngineHost.Log, l => l.Contains("ui_actions:buy_coins_screen:open:auto:desp_buy"));
        Assert.NotNull(EngineHost.Find("BuyCoinsDialog(Clone)"));
        Assert.Equal("PreWinPaidBanner", Shown.name);
    }

    [Fact]
    public void ShortOfCoinsTheAdBannerGivesTheAdPackOfSpins()
    {
        // Short of coins, with the ad pack on at size 3, the ad banner is offered in place of the
        // paid one.
        PlayFromLobby(300, "InGameW2E.Enabled", "true", "InGameW2E.PackSize", "3");
        RunOutOfSpins();
        Assert.Equal("PreWinW2EBanner", Shown.name);
        Click("WatchAdButton", 2);
        Assert.Equal(3, Round.AdjustedSpins);
        Assert.Equal(3, Round.State.W2ESpins);
        // The ad pack costs no coins.
        Assert.Equal(200, Get<CoinPurse>().Coins);
        Assert.Contains(EngineHost.Log, l => l.Contains("rewarded video shown at " + World.InGameW2ELocation));

        // Out again, a second tap before the ad ends still completes it once.
        RunOutOfSpins();
        // Two taps on one ad still add only one count, so the test ends with two counts for two
        // ads.
        Click("WatchAdButton", 0);
        Click("WatchAdButton", 2);
        Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("gameplay:w2e_count")));
    }

    [Fact]
    public void TheAdBannerIsOfferedOnlyWhenEveryRuleAndAnAdAllowIt()
    {
        PlayFromLobby(300, "InGameW2E.Enabled", "true");
        RuntimeConfiguration config = Get<RuntimeConfiguration>();
        Func<string> offered = () =>
        {
            RunOutOfSpins();
            string name = Shown.name;
            Round.Banners.Hide();
            return name;
        };
        Assert.Equal("PreWinW2EBanner", offered());
        // Changes one rule, expects the paid banner, then restores the old value.
        Action<string, string, string> without = (key, value, old) =>
        {
            config.SetValue(key, value);
            Assert.Equal("PreWinPaidBanner", offered());
            config.SetValue(key, old);
        };
        without("InGameW2E.Enabled", "false", "true");
        without("InGameW2E.ShowAfterBuyDialog", "true", "false");
        without("InGameW2E.MinimumCompletedLevels", "5", "0");
        without("InGameW2E.MinimumDesperateBuys", "1", "0");
        without("InGameW2E.MaximumCount", "0", "-1");
        // Adding 300 makes the pack affordable, so the ad banner is not offered.
        Get<CoinPurse>().ModifyModelCoins(300);
        Assert.Equal("PreWinPaidBanner", offered());
        Get<CoinPurse>().ModifyModelCoins(-300);
        // With no ad fill, the ad banner is withheld even when every rule allows it.
        AdStandIns.NoFill = true;
        try
        {
            Assert.Equal("PreWinPaidBanner", offered());
        }
        finally
        {
            AdStandIns.NoFill = false;
        }
    }

    [Fact]
    public void DecliningSpinsShowsThePotAndCashingOutLosesTheRound()
    {
        PlayFromLobby(1000);
        // Only the top left card is left: it would close its row, its column and a diagonal.
        foreach (CardState card in Round.board.State.BoardCards.SelectMany(x => x).Skip(1))
        {
            card.Used = true;
        }
        // The board is set up again from the changed state so it reflects the used cards.
        Round.board.InitializeBoard(Round.board.State, Round.board.CurrentBoardPattern, false);
        Round.State.Coins = 40;
        RunOutOfSpins();
        Click("NoThanksButton", 1);
        Assert.Equal("PreWinCashOutBanner", Shown.name);
        // Three lines (600), the full card (1000), the pattern (500) and the round's coins.
        Assert.Equal("Pot: 2140 coins", EngineHost.Find("MaxPotText").GetComponent<TextMesh>().text);

        int coins = Get<CoinPurse>().Coins;
        PlayerProgression progression = Get<PlayerProgression>();
        int levels = progression.GetNumCompletedLevels(progression.currentDeck.deckName);
        // Cashing out keeps the purse, counts one restart and leaves the deck's level count
        // unchanged.
        Click("CashOutButton", 5);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(coins, Get<CoinPurse>().Coins);
        Assert.Equal(1, Get<PlayerStatistics>().TotalRestarts);
        Assert.Equal(levels, progression.GetNumCompletedLevels(progression.currentDeck.deckName));
    }

    [Fact]
    public void QuitLeavesTheRoundAsALoss()
    {
        PlayFromLobby(1000);
        // Spins the rank of each column's first card, so each of the five cards clicked after it
        // matches.
        Spin(Round.board.State.BoardCards.Select(column => column[0].Rank).ToArray());
        for (int c = 1; c <= 5; c++)
        {
            Click("Card_1_" + c);
        }
        // The round waits for the spin button before quitting.
        WaitForSpinButton();
        string deck = Get<PlayerProgression>().currentDeck.deckName;
        Click("QuitButton", 5);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        // Quitting counts one consecutive loss on the deck and clears the saved round.
        Assert.Equal(1, Get<PlayerProgression>().GetConsecutiveLosses(deck));
        Assert.Null(Get<PersistentGameState>().CurrentState);
    }

    [Fact]
    public void TheTutorialRoundHasNoWayOut()
    {
        Boot();
        Assert.Null(EngineHost.Find("QuitButton"));
        Assert.Null(EngineHost.Find("RestartButton"));
    }

    [Fact]
    public void RestartWithThePatternDoneWinsTheRound()
    {
        PlayFromLobby(1000);
        BoardManager board = Round.board;
        // Marking the pattern's cells used makes the goals met without playing.
        foreach (RowColumn cell in board.PatternCoords())
        {
            board.GetCardStateAt(cell).Used = true;
        }
        board.InitializeBoard(board.State, board.CurrentBoardPattern, false);
        Assert.True(board.AreGoalsMet());
        int coins = Get<CoinPurse>().Coins;
        PlayerProgression progression = Get<PlayerProgression>();
        string deck = progression.currentDeck.deckName;
        int levels = progression.GetNumCompletedLevels(deck);
        // With the goals met, restart counts as a win: coins go up, the level count rises by one,
        // and no restart is counted.
        Click("RestartButton", 15);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.True(Get<CoinPurse>().Coins > coins);
        Assert.Equal(levels + 1, progression.GetNumCompletedLevels(deck));
        Assert.Equal(0, Get<PlayerStatistics>().TotalRestarts);
    }

    [Fact]
    public void TheRestartInterstitialShowsOnTheRoundsItsFrequencyPicks()
    {
        // Counts interstitials from the log across the whole test.
        Func<int> ads = () => EngineHost.Log.Count(l => l.Contains("interstitial admob-unit shown"));
        PlayFromLobby(1000, "InterstitialAds.RoundFrequency", "2");
        Assert.Equal(0, ads());
        Click("RestartButton", 5);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);

        // With frequency 2 the second round shows the ad and the third does not, so one of every
        // two rounds gets it.
        Play();
        Assert.Equal(1, ads());
        // Time runs normally again once the ad has closed.
        Assert.Equal(1f, Time.timeScale);
        Assert.NotNull(EngineHost.Find("ThanksText"));
        // The thanks text stays up until the first spin after the ad.
        Click("SpinButton", 3);
        Assert.Null(EngineHost.Find("ThanksText"));
        Click("RestartButton", 5);
        Play();
        Assert.Equal(1, ads());
    }

    [Fact]
    public void AnAdBlockStopsTheBannersWaitingRetry()
    {
        AdStandIns.NoFill = true;
        try
        {
            // A five-second retry is set before the lobby loads, and ad fill is off, so banner
            // loads keep failing and retrying.
            BootToLobby(1000, cards => World.Set(AdMobController.Instance, "failedRetrySeconds", 5f), 4);
            Play();
            Func<int> loads = () => EngineHost.Log.Count(l => l.Contains("AdMob stand-in: load banner"));
            int tries = loads();
            Assert.True(tries > 0);
            SwrveSDK.TestDeliverAction("adblock=3");
            // Running past the retry delay shows that no further load is tried once ads are
            // blocked.
            EngineHost.Run(6);
            Assert.Equal(tries, loads());
        }
        finally
        {
            AdStandIns.NoFill = false;
        }
    }

    [Fact]
    public void TheInterstitialWaitsForItsLevelPurchaseAndDateGates()
    {
        BootToLobby(1000, null, 4);
        AdMobController ads = AdMobController.Instance;
        // With StartAdAllowed and Classic at four levels, every gate passes.
        Get<PlayerProgression>().StartAdAllowed = true;
        Assert.True(ads.ShouldDisplayInterstitial(false));

        Get<PlayerProgression>().StartAdAllowed = false;
        Assert.False(ads.ShouldDisplayInterstitial(false));
        Get<PlayerProgression>().StartAdAllowed = true;

        SeenFlags flags = Get<SeenFlags>();
        // A recent purchase blocks the interstitial until the cooldown, here cut to zero days, has
        // passed.
        flags.MarkSeen("LastPurchased");
        Assert.False(ads.ShouldDisplayInterstitial(false));
        Get<RuntimeConfiguration>().SetValue("PurchaseCooldownDays", "0");
        Assert.True(ads.ShouldDisplayInterstitial(false));

        // A round frequency of 0 turns the interstitial off.
        Get<RuntimeConfiguration>().SetValue("InterstitialAds.RoundFrequency", "0");
        Assert.False(ads.ShouldDisplayInterstitial(false));
        Get<RuntimeConfiguration>().SetValue("InterstitialAds.RoundFrequency", "1");

        // Dropping Classic to three levels fails the level gate that four levels passed.
        Get<PlayerProgression>().ModifyNumCompletedLevels("Classic", -1);
        Assert.False(ads.ShouldDisplayInterstitial(false));
    }

    [Fact]
    public void CompletedLevelsAreCappedAtTheDeckAndAFinishedFirstTierUnlocksTheNextDeck()
    {
        BootToLobby(1000);
        PlayerProgression progression = Get<PlayerProgression>();
        Assert.False(progression.GetDeckUnlockedState("Garden"));
        // Returns true when the count changed. Two completed levels on Classic unlock Garden, but
        // not Ocean.
        Assert.True(progression.ModifyNumCompletedLevels("Classic", 1));
        Assert.False(progression.GetDeckUnlockedState("Garden"));
        Assert.True(progression.ModifyNumCompletedLevels("Classic", 1));
        Assert.True(progression.GetDeckUnlockedState("Garden"));
        Assert.False(progression.GetDeckUnlockedState("Ocean"));

        // The count is capped at the deck's nine levels. Adding at the cap changes nothing and
        // returns false.
        Assert.True(progression.ModifyNumCompletedLevels("Classic", 20));
        Assert.Equal(9, progression.GetNumCompletedLevels("Classic"));
        Assert.False(progression.ModifyNumCompletedLevels("Classic", 1));

        // Taking levels away never relocks a deck.
        Assert.True(progression.ModifyNumCompletedLevels("Classic", -8));
        Assert.Equal(1, progression.GetNumCompletedLevels("Classic"));
        Assert.True(progression.GetDeckUnlockedState("Garden"));
    }
}
