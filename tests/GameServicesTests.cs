/*
 * Drives the game services layer against PlayGamesPlatform's static state to cover sign-in at
 * start, the lobby buttons, the suppression flag, the ids reports go under, and the cloud-save
 * merge. Cloud tests seed the saved-game slot between World.Build and the first run, so the
 * start's sign-in reads it. They then check the merged local progress and what was written back to
 * the slot. Screens opened are read back from EngineHost.Log through ScreensShown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AmplitudeNS.MiniJSON;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Xunit;
using ZenteNix.GameServices;

/// <summary>Game services on the Play Games stand-in: sign-in, the lobby's buttons, reports, cloud save.</summary>
public class GameServicesTests : WorldTest
{
    private const string Slot = "primarySlot";

    private static bool Suppressed
    {
        // When the flag was never stored, it reads as false.
        get { return Get<GenericDataStore>().GetBool(GameServices.SUPPRESS_LOGIN_DATA_KEY, false); }
    }

    /// <summary>What the stand-in's UI calls logged ("show achievements", ...), in order.</summary>
    private static string[] ScreensShown()
    {
        const string prefix = "Play Games stand-in: show ";
        // Keeps the text after the prefix on each matching log line, in log order.
        return EngineHost.Log.Where(l => l.Contains(prefix)).Select(l => l.Substring(l.IndexOf(prefix) + prefix.Length)).ToArray();
    }

    /// <summary>Another device's cloud save in the stand-in's slot (after World.Build, before the start signs in).</summary>
    private static void CloudHolds(string json)
    {
        PlayGamesPlatform.SavedGames[Slot] = new SavedGameRecord(Slot, Encoding.UTF8.GetBytes(json));
    }

    private static Dictionary<string, object> Cloud()
    {
        // Decodes the slot's UTF-8 bytes with MiniJSON into a key-to-value map.
        return (Dictionary<string, object>)Json.Deserialize(Encoding.UTF8.GetString(PlayGamesPlatform.SavedGames[Slot].Data));
    }

    [Fact]
    public void TheStartSignsInAndTheLobbyButtonsOpenAchievementsLeaderboardsAndHome()
    {
        BootToLobby(1000);
        Assert.True(GameServices.Instance.Ready);
        Assert.Contains("game services: signed in", World.Describe());
        Click("AchievementsButton");
        Click("LeaderboardsButton");
        Click("GameServicesHomeButton");
        // Play Games' home is its achievements list.
        Assert.Equal(new[] { "achievements", "leaderboards", "achievements" }, ScreensShown());
        Assert.Null(EngineHost.Find("GameServicesVeil"));
        // A successful sign-in leaves sign-in unsuppressed.
        Assert.False(Suppressed);
    }

    [Fact]
    public void WinningTheFirstRoundUnlocksItsAchievementsAndPostsItsLeaderboardScore()
    {
        // Boot starts the first round.
        Boot();
        // A straight (10 to A) on the first spin, then both diagonals: the first closes within five
        // spins (a single line), the second completes the pattern and wins.
        Spin(CardRank.Jack, CardRank.Ten, CardRank.King, CardRank.Ace, CardRank.Queen);
        EngineHost.Run(1);
        foreach (string card in new[] { "Card_4_2", "Card_3_3", "Card_2_4", "Card_4_5" })
        {
            Click(card);
        }
        EngineHost.Run(3);
        // Achievement progress is reported as a percentage, so 100.0 means fully unlocked.
        Assert.Equal(100.0, PlayGamesPlatform.Achievements["gpg.ach_straight"]);
        Spin(CardRank.Ace, CardRank.Seven, CardRank.Eight, CardRank.Seven, CardRank.Five);
        foreach (string card in new[] { "Card_1_1", "Card_2_2", "Card_4_4", "Card_5_5" })
        {
            Click(card);
        }
        EngineHost.Run(3);
        Assert.Equal(100.0, PlayGamesPlatform.Achievements["gpg.ach_single_slingo"]);
        Spin(CardRank.Six, CardRank.Two, CardRank.Eight, CardRank.Two, CardRank.Three);
        Click("Card_5_1");
        Click("Card_1_5");
        // The last two clicks complete the pattern, and the round is won at once.
        Assert.True(World.Round.State.Won);
        EngineHost.Run(3);
        // The round's end posts the lifetime count of straights.
        Assert.Equal(1L, PlayGamesPlatform.Scores["gpg.lb_poker_straight"]);
        Assert.Contains(EngineHost.Log, l => l.Contains("Play Games stand-in: score 1 on gpg.lb_poker_straight"));
        // The poker hand's feedback ends, so the won round goes back to the lobby.
        EngineHost.Run(15);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
    }

    [Fact]
    public void CloudProgressInTheSavedGameMergesIntoAFreshPlayerAtSignIn()
    {
        World.Build(data);
        // The keys suffixed .0 and .1 land on Classic and Garden, as the asserts below show.
        CloudHolds("{\"levelsCompleted.0\":4,\"levelsCompleted.1\":2,\"deckPackPurchased.Pack2\":1,\"PokerHandCounts.Straight\":3,\"LineClearCounts.2\":5}");
        // The start signs in and merges the slot into the fresh local state.
        EngineHost.Run(5);
        Assert.True(World.Startup.IsStartupComplete);

        PlayerProgression progression = Get<PlayerProgression>();
        Assert.Equal(4, progression.GetNumCompletedLevels("Classic"));
        Assert.Equal(2, progression.GetNumCompletedLevels("Garden"));
        // A pack bought on the other device brings the packs before it.
        Assert.True(progression.GetDeckPackPurchasedState("Pack1"));
        Assert.True(progression.GetDeckPackPurchasedState("Pack2"));
        PlayerStatistics stats = Get<PlayerStatistics>();
        // The count is cast to int before it is compared.
        Assert.Equal(3, (int)stats.PokerHandCounts["Straight"]);
        Assert.Equal(5, stats.LineClearCounts[2]);
        // What the merge added goes back to the cloud.
        Assert.Equal(1, Cloud()["deckPackPurchased.Pack1"]);
    }

    [Fact]
    public void TheCloudMergeKeepsTheHigherLevelCountsAndNeverLosesAPurchase()
    {
        // Local progress is made first (Classic 5, Pack2 bought, four straights), and MarkDirty
        // with one frame gets it saved.
        Boot();
        PlayerProgression progression = Get<PlayerProgression>();
        progression.ModifyNumCompletedLevels("Classic", 5);
        progression.ModifyDeckPackPurchasedState("Pack2", true);
        Get<PlayerStatistics>().PokerHandCounts["Straight"] = 4;
        Get<PlayerStatistics>().MarkDirty();
        EngineHost.Frame();

        // The next start finds an older save from another device: fewer levels on Classic, more on
        // Garden, no packs, fewer straights.
        World.Build(data);
        // The merge keeps the higher level count per deck (5 over 2, and 3 for Garden). A bought
        // pack stays bought despite the 0, and the higher straight count wins (4 over 1).
        CloudHolds("{\"levelsCompleted.0\":2,\"levelsCompleted.1\":3,\"deckPackPurchased.Pack2\":0,\"PokerHandCounts.Straight\":1}");
        EngineHost.Run(5);
        progression = Get<PlayerProgression>();
        Assert.Equal(5, progression.GetNumCompletedLevels("Classic"));
        Assert.Equal(3, progression.GetNumCompletedLevels("Garden"));
        Assert.True(progression.GetDeckPackPurchasedState("Pack2"));
        Assert.Equal(4, (int)Get<PlayerStatistics>().PokerHandCounts["Straight"]);
        // The merged values are written back to the slot.
        Dictionary<string, object> cloud = Cloud();
        Assert.Equal(5, cloud["levelsCompleted.0"]);
        Assert.Equal(3, cloud["levelsCompleted.1"]);
        Assert.Equal(1, cloud["deckPackPurchased.Pack2"]);
        Assert.Equal(4, cloud["PokerHandCounts.Straight"]);
    }

    [Fact]
    public void AnotherDeviceOnTheSameCloudFolderGetsTheLevelsAndBoughtDeckPacksAtSignIn()
    {
        // Both builds share this cloud folder while using separate data directories.
        string cloud = Path.Combine(data, "cloud");
        Save("progression", "{\"progression-states\":{\"Classic\":{\"Unlocked\":true,\"CompletedLevelsCount\":2}},\"pack-status\":{\"Pack2\":{\"Purchased\":true}}}");
        World.Build(data, cloud);
        EngineHost.Run(5);

        // A second device, with empty local data, signs in against the same cloud folder.
        World.Build(Path.Combine(data, "other-device"), cloud);
        EngineHost.Run(5);
        PlayerProgression progression = Get<PlayerProgression>();
        Assert.Equal(2, progression.GetNumCompletedLevels("Classic"));
        Assert.True(progression.GetDeckPackPurchasedState("Pack2"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFailedSignInOrASignOutSuppressesSignInOnLaterStarts(bool declinedAtStart)
    {
        World.Build(data);
        // Signing out before the first run makes the start's sign-in fail.
        PlayGamesPlatform.SignedOut = declinedAtStart;
        EngineHost.Run(5);
        Assert.True(World.Startup.IsStartupComplete);
        Assert.Equal(declinedAtStart, Suppressed);
        if (!declinedAtStart)
        {
            // Signing out in the platform's own UI mid-session.
            PlayGamesPlatform.SignedOut = true;
            // The session notices the mid-session sign-out within this time and suppresses later
            // sign-in.
            EngineHost.Run(1.5f);
        }
        Assert.True(Suppressed);
        Assert.Contains("game services: not signed in, sign-in suppressed", World.Describe());
    }

    [Fact]
    public void ALobbyTapRetriesSignInAndAFailureShowsNotReadyAndSuppressesAgain()
    {
        BootToLobby(1000);
        // With the platform signed out, the lobby tap retries sign-in and fails, so suppression is
        // set again and the not-ready dialog shows.
        PlayGamesPlatform.SignedOut = true;
        Click("AchievementsButton");
        Assert.True(Suppressed);
        Assert.Contains("dialog: GameServicesNotReadyDialog", World.Describe());
        Assert.Empty(ScreensShown());
        Click("NotReadyCloseButton");
        Assert.DoesNotContain("dialog:", World.Describe());

        // The next tap signs in, clears suppression and opens its screen.
        PlayGamesPlatform.SignedOut = false;
        Click("LeaderboardsButton");
        Assert.False(Suppressed);
        Assert.True(GameServices.Instance.Ready);
        Assert.Equal(new[] { "leaderboards" }, ScreensShown());
    }

    [Fact]
    public void TheIOSPlatformReportsASucceededStartOnceGameCenterAndICloudAreIn()
    {
        World.Build(data);
        var platform = new IOSPlatform();
        System.EventArgs args = null;
        // The handler is attached before Initialize so it catches the event raised during the
        // call.
        platform.Initialized += (sender, e) => args = e;
        platform.Initialize();
        Assert.True(platform.Ready);
        // IsType both checks the event type and returns it typed, so Succeeded can be read.
        Assert.True(Assert.IsType<GameServicesInitializedEventArgs>(args).Succeeded);
    }

    [Fact]
    public void ReportsGoUnderThePlatformIdsAndEventsWithoutAnAliasAreDropped()
    {
        Boot();
        GameServices services = GameServices.Instance;
        // One step out of four is reported as 25 percent.
        services.ReportAchievement("ach_quad", 1, 4);
        services.ReportScore("lb_slingo_quad", 7);
        services.ReportEventProgress("evt_full_card", 2);
        // The negative progress is dropped, so the event count stays at 2.
        services.ReportEventProgress("evt_full_card", -1);
        // An event with no platform alias is not sent, so only the full-card event appears in the
        // counts.
        services.ReportEventProgress("evt_unknown", 1);
        Assert.Equal(25.0, PlayGamesPlatform.Achievements["gpg.ach_quad"]);
        Assert.Equal(7L, PlayGamesPlatform.Scores["gpg.lb_slingo_quad"]);
        Assert.Equal(new Dictionary<string, ulong> { { "gpg.evt_full_card", 2UL } }, PlayGamesPlatform.EventCounts);
    }
}
