/*
 * Checks the analytics events and fields a played round logs, the level fields the DralaNia field
 * helpers pick, and how Swrve message actions change the game. Each test boots the shared world
 * through WorldTest, drives taps or direct calls, and then reads EngineHost.Log through Sent.
 * Swrve tests deliver semicolon-separated action strings through SwrveSDK.TestDeliverAction and
 * then inspect progression, coins, the ad-block date and the push-permission flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The analytics a round sends, DralaNia's field rules, and the Swrve message actions.</summary>
public class AnalyticsTests : WorldTest
{
    private static string Sent(string start)
    {
        // Uses an ordinal prefix match and takes the last match, so a later event with the same
        // prefix hides an earlier one. The result is null when nothing matched, which is why
        // callers check it with Assert.NotNull.
        return EngineHost.Log.LastOrDefault(l => l.StartsWith("Log: " + start, StringComparison.Ordinal));
    }

    [Fact]
    public void APlayedRoundSendsItsEventsWithTheStandardFields()
    {
        BootToLobby(1000);
        Click("SettingsButton");
        Click("SettingsCloseButton");
        // The tap on the play button must be taken, and the host then runs long enough for the
        // round to start and send its events.
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(5);
        Assert.NotNull(Sent("GameAnalytics stand-in: design ui_actions:settings:open"));
        // Leaving the lobby counts the day's coin bucket once.
        Assert.NotNull(Sent("GameAnalytics stand-in: design economy:coin_buckets:0001"));
        // The prefix fixes the leading positional values ahead of the key=value fields that
        // follow.
        string roundStart = Sent("PellaNo stand-in: event round_start 1 - 0 ");
        Assert.NotNull(roundStart);
        // The session id is read after the round has started, so it is the id the event was sent
        // with.
        string session = Get<PlayerStatistics>().ThisSession.SessionId;
        // The purse starts at 1000 and the ante logged below is 100, so the event carries
        // coin_balance=900. Each field is checked as a substring, so field order and extra fields
        // do not matter.
        foreach (string field in new[] { "deck=1", "deck_name=Classic", "ringo=2", "round_id=1", "player_id=" + Get<Identity>().InstallId,
            "session_id=" + session, "coin_balance=900", "level=10", "sublevel=2" })
        {
            Assert.Contains(field, roundStart);
        }
        Assert.NotNull(Sent("GameAnalytics stand-in: design gameplay:round:started:deck_001:star_02"));
        Assert.NotNull(Sent("GameAnalytics stand-in: design economy:coins_out:round_start_ante 100"));
        // Only the start of the payload, up to the ringo value, is pinned.
        Assert.NotNull(Sent("Swrve stand-in: event round_started {deck=001, ringo=02"));
    }

    [Fact]
    public void LevelFieldsFollowTheRoundInPlayAndTheLastUnlockedDeckOutsideIt()
    {
        // The third argument sets Classic's completed level count, here nine.
        BootToLobby(1000, null, 9);
        PlayerProgression progression = Get<PlayerProgression>();
        progression.currentDeck = progression.AllDecks.First();
        Func<IDictionary<string, object>, string> fields = f => f["deck"] + " " + f["deck_name"] + " " + f["ringo"];

        // Out of a game: Garden (unlocked by Classic's first tier), on its first level.
        Assert.Null(Get<PersistentGameState>().CurrentState);
        Assert.Equal("2 Garden 1", fields(DralaNia.AutoStandardLevelFields));
        // In a game: the deck played, its level capped at the deck's last.
        Get<PersistentGameState>().CurrentState = new GameState();
        Assert.Equal("1 Classic 9", fields(DralaNia.AutoStandardLevelFields));

        // The args are null, empty and "x". The log line at the next step shows that both null and
        // empty are written as "-".
        DralaNia.Count("probe", null, "", "x", DralaNia.StandardLevelFields);
        string probe = Sent("PellaNo stand-in: event probe - - x ");
        Assert.Contains("level=90", probe);
        Assert.Contains("sublevel=9", probe);
        // A Count with no field source adds no level fields.
        DralaNia.Count("bare");
        Assert.DoesNotContain("level=", Sent("PellaNo stand-in: event bare "));
    }

    [Fact]
    public void AnEventCarriesTheExperimentVariantsAsItsAreaAndThenPutsTheOldAreaBack()
    {
        BootToLobby(1000);
        // The experiment value is set after boot, so the event reads it when it is sent.
        Get<RuntimeConfiguration>().SetValue("Experiments.deck", "2");
        Click("SettingsButton");
        Assert.NotNull(Sent("GameAnalytics stand-in: design ui_actions:settings:open [area: deck:2]"));
        // After sending, the settings area is back to what it held before the event.
        Assert.Equal("", GA.SettingsGA.CustomArea);
    }

    [Fact]
    public void APurchaseWhoseReceiptHasNoOrderIdIsStillSent()
    {
        BootToLobby(1000);
        Soomla.Store.PurchasableVirtualItem item = ClientStoreSingleton.Instance.GetComponent<ClientStore>().Assets.GetItemByItemId("coins_1000");
        // The receipt has no order id. The token is sent as the payment id.
        Stats.Economy(item, new Dictionary<string, string> { { "token", "tok-1" }, { "originalJson", "{}" }, { "signature", "sig" }, { "coins", "1000" } }, "buy", "coins_1000");
        // The missing order id is logged as "-".
        Assert.Contains(" order - ", Sent("PellaNo stand-in: purchase inapp"));
        Assert.Contains("payment_id=tok-1", Sent("PellaNo stand-in: event purchase "));
    }

    [Fact]
    public void SwrveDeckPackUnlockUnlocksTheNextPackAndTheQueueGoesOn()
    {
        BootToLobby(1000);
        PlayerProgression progression = Get<PlayerProgression>();
        Assert.False(progression.GetDeckPackPurchasedState("Pack2"));
        // The flag is cleared first, so the later check proves that the second action set it.
        Device.LocalNotifications.PushPermissionRequested = false;
        // The two actions run in order, and the second runs after the first has finished.
        SwrveSDK.TestDeliverAction("deckpackunlock;requestpushnotifs");
        Assert.True(progression.GetDeckPackPurchasedState("Pack2"));
        Assert.True(Device.LocalNotifications.PushPermissionRequested);
    }

    [Fact]
    public void SwrvePurchaseActionsGoOnOnlyAfterAPaidPurchase()
    {
        BootToLobby(1000);
        PlayerProgression progression = Get<PlayerProgression>();
        // Without paid purchases the coin purchase does not complete. The coins stay at 1000, and
        // the queued deckpackunlock never runs.
        SwrveSDK.TestDeliverAction("purchaseiap=coins_1000;deckpackunlock");
        EngineHost.Run(1);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
        Assert.False(progression.GetDeckPackPurchasedState("Pack2"));

        // TestPays is static, so it is reset in finally to keep other tests unaffected.
        Soomla.Store.SoomlaStore.TestPays = true;
        Device.LocalNotifications.PushPermissionRequested = false;
        try
        {
            // With "x" in place of a number the purchase does not go through, so the unlock after
            // it stays unrun. The "1" form further down does unlock Pack2.
            SwrveSDK.TestDeliverAction("deckpurchase=deckpack_unlock,x;deckpackunlock");
            Assert.False(progression.GetDeckPackPurchasedState("Pack2"));
            SwrveSDK.TestDeliverAction("purchaseiap=coins_1000;requestpushnotifs");
            // The paid purchase adds 1000 to the 1000 already in the purse, and the queued push
            // request then runs.
            Assert.Equal(2000, Get<CoinPurse>().Coins);
            Assert.True(Device.LocalNotifications.PushPermissionRequested);
            SwrveSDK.TestDeliverAction("deckpurchase=deckpack_unlock,1");
            Assert.True(progression.GetDeckPackPurchasedState("Pack2"));
        }
        finally
        {
            Soomla.Store.SoomlaStore.TestPays = false;
        }
    }

    /// <summary>
    /// The action name matches in any case. "permanent" counts as 9999 days, and an unreadable
    /// count means no block.
    /// </summary>
    [Theory]
    [InlineData("adblock=3", 3)]
    [InlineData("AdBlock=permanent", 9999)]
    [InlineData("adblock=soon", 0)]
    public void SwrveAdBlockTurnsAdsOffForItsDays(string action, int days)
    {
        BootToLobby(1000, null, 4);
        Get<PlayerProgression>().StartAdAllowed = true;
        SwrveSDK.TestDeliverAction(action + ";deckpackunlock");
        // The stored value is read as DateTime ticks. With no block it is -1.
        long until = Get<SeenFlags>().LastSeen("AdAvailabilityDate");
        if (days == 0)
        {
            Assert.Equal(-1L, until);
        }
        else
        {
            // The expiry is set a moment before this check, so the remaining time is just under
            // the full number of days.
            Assert.InRange((new DateTime(until, DateTimeKind.Utc) - DateTime.UtcNow).TotalDays, days - 0.01, days);
        }
        // Interstitials stay allowed only when no block was set.
        Assert.Equal(days == 0, AdMobController.Instance.ShouldDisplayInterstitial(false));
        // The queued unlock runs even when the block value could not be read.
        Assert.True(Get<PlayerProgression>().GetDeckPackPurchasedState("Pack2"));
    }

    [Theory]
    [InlineData("achievements", "Play Games stand-in: show achievements")]
    [InlineData("leaderboards", "Play Games stand-in: show leaderboards")]
    public void SwrveGameServicesActionsSignInDespiteSuppressionAndOpenTheirScreen(string action, string shown)
    {
        BootToLobby(1000);
        // Suppression is switched on first, so the final check shows that the action cleared it.
        Get<GenericDataStore>().SetData(ZenteNix.GameServices.GameServices.SUPPRESS_LOGIN_DATA_KEY, true);
        SwrveSDK.TestDeliverAction(action);
        EngineHost.Run(1);
        Assert.NotNull(Sent(shown));
        Assert.Equal(false, Get<GenericDataStore>().GetData(ZenteNix.GameServices.GameServices.SUPPRESS_LOGIN_DATA_KEY));
    }
}
