/*
 * Covers the lobby's start-of-session dialogs, the rating prompt and its schedule, the settings
 * menu, the back-key quit alert and localized texts. Tests write save files through Save and
 * SaveDaysPlayed before building the world, or change live objects and config after boot. They
 * then check dialogs by their instantiated object names and the lobby state through
 * World.Describe. Reboot rebuilds the world on the same data directory, so the tests can show what
 * persists across a restart. Static state on NativeAlert and LocalizationManager is reset by the
 * tests that use it.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenteNix.Haptics;
using ZenteNix.Localization;

/// <summary>
/// The lobby's start-of-session dialogs (age gate, forced update, reactivation bonus), the rating
/// prompt after a won round, the settings menu, the back-button quit and the localized texts.
/// </summary>
public class DialogsTests : WorldTest
{
    /// <summary>
    /// These names carry the "(Clone)" suffix Unity gives to instantiated prefabs, which is how
    /// EngineHost.Find locates the dialogs.
    /// </summary>
    private const string AgeGate = "AgeGateDialog(Clone)";
    private const string Update = "ForcedUpdateDialog(Clone)";
    private const string Reactivation = "ReactivationDialog(Clone)";
    private const string LockOutKey = "age_gate_lockout_end_time";

    /// <summary>The lobby has come on screen (its in-transition finished and opened the cards panel).</summary>
    private static bool LobbyIn
    {
        get { return World.Describe().Contains("section: CardsPanel"); }
    }

    /// <summary>Play days, oldest first, as days before today (UTC); the first is the install day.</summary>
    private void SaveDaysPlayed(params int[] daysAgo)
    {
        // Ticks are written as quoted strings in the JSON. For example, SaveDaysPlayed(10) gives
        // an install day and a single play day, both ten days ago.
        string[] ticks = daysAgo.Select(d => "\"" + DateTime.UtcNow.Date.AddDays(-d).Ticks + "\"").ToArray();
        Save("player-statistics", "{\"InstallDate\":" + ticks[0] + ",\"DaysPlayed\":[" + string.Join(",", ticks) + "]}");
    }

    /// <summary>Taps the age up (each tap counts one) and confirms.</summary>
    private static void EnterAge(int taps)
    {
        for (int i = 0; i < taps; i++)
        {
            // The taps run back to back, and only the confirm below lets time pass.
            Click("AgeButton", 0);
        }
        Click("AgeConfirmButton", 1);
    }

    private void Reboot()
    {
        // Rebuilding on the same data directory keeps everything that was saved, the way a restart
        // would.
        World.Build(data);
        EngineHost.Run(8);
    }

    [Fact]
    public void TheFirstLobbyAsksTheAgeAndAnAdultEntryLetsItIn()
    {
        // With age -1 no age is known, so the lobby opens behind the gate.
        BootToLobby(1000, age: -1);
        Assert.NotNull(EngineHost.Find(AgeGate));
        Assert.Equal("How old are you?", Text("AgeGateQuestion"));
        Assert.False(LobbyIn);

        // Twenty taps from the start give age 20, which is stored and lets the lobby in.
        EnterAge(20);
        Assert.Null(EngineHost.Find(AgeGate));
        Assert.Equal(20, Get<Identity>().Age);
        Assert.True(LobbyIn);
        // The stored age keeps the gate away on the next start.
        Reboot();
        Assert.Null(EngineHost.Find(AgeGate));
        Assert.True(LobbyIn);
    }

    [Fact]
    public void TwoUnderAgeEntriesLockTheGateOutUntilTheLockOutEnds()
    {
        BootToLobby(1000, age: -1);
        // An under-age entry first shows the retry text in place of the question.
        EnterAge(3);
        Assert.NotNull(EngineHost.Find("AgeGateRetry"));
        Assert.Null(EngineHost.Find("AgeGateQuestion"));
        EnterAge(5);
        // After the second under-age entry the gate locks, and the age keeps the value shown.
        Assert.Equal(4, Get<Identity>().Age);
        Assert.NotNull(EngineHost.Find("AgeGateLocked"));
        Assert.Null(EngineHost.Find("AgeButton"));
        // The lock-out end is stored as a round-trip ("o") UTC string, and it lies about four
        // hours ahead.
        DateTime end = DateTime.Parse((string)Get<GenericDataStore>().GetData(LockOutKey), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        Assert.InRange((end - DateTime.UtcNow).TotalHours, 3.9, 4.0);

        // Still locked on the next start; once the lock-out has passed the gate asks again.
        Reboot();
        Assert.NotNull(EngineHost.Find("AgeGateLocked"));
        Assert.False(LobbyIn);
        // Moving the stored end one minute into the past makes the lock-out already over at the
        // next start.
        Get<GenericDataStore>().SetData(LockOutKey, DateTime.UtcNow.AddMinutes(-1).ToString("o", CultureInfo.InvariantCulture));
        EngineHost.Frame();
        Reboot();
        Assert.Null(EngineHost.Find("AgeGateLocked"));
        Assert.NotNull(EngineHost.Find("AgeGateQuestion"));
        Assert.NotNull(EngineHost.Find("AgeButton"));
    }

    /// <summary>
    /// Only the numeric comparison of each version part explains these cases: "1.19.10" counts as
    /// newer than "1.19.4", although as text it sorts lower.
    /// </summary>
    [Theory]
    [InlineData("1.19.10", true)]
    [InlineData("2", true)]
    [InlineData("1.19.4", false)]
    public void TheDialogsShowOneAtATimeInOrderAndTheForcedUpdateEndsTheRow(string minVersion, bool update)
    {
        // A single play day ten days ago leaves a gap wide enough for the reactivation bonus.
        SaveDaysPlayed(10);
        // The value is set in the boot callback, so it is in place before the start checks it.
        BootToLobby(1000, cards => Get<RuntimeConfiguration>().SetValue("MinRequiredVersion", minVersion), age: -1);
        Assert.NotNull(EngineHost.Find(AgeGate));
        Assert.Null(EngineHost.Find(Update));
        Assert.Null(EngineHost.Find(Reactivation));

        EnterAge(18);
        Assert.Null(EngineHost.Find(AgeGate));
        // Exactly one of the two follow-up dialogs shows, and the forced update takes the place of
        // the reactivation bonus.
        Assert.Equal(update, EngineHost.Find(Update) != null);
        Assert.Equal(!update, EngineHost.Find(Reactivation) != null);
        Assert.False(LobbyIn);
        if (update)
        {
            Click("UpdateButton");
            Assert.Contains(EngineHost.Log, l => l.Contains("open rate page"));
        }
        Click(update ? "UpdateCloseButton" : "ReactivationCloseButton", 1);
        Assert.Null(EngineHost.Find(Update));
        Assert.Null(EngineHost.Find(Reactivation));
        Assert.True(LobbyIn);
        // The update path pays nothing. Otherwise the bonus brings 1000 to 3500, a default bonus
        // of 2500.
        Assert.Equal(update ? 1000 : 3500, Get<CoinPurse>().Coins);
    }

    [Theory]
    [InlineData(7, true)]
    [InlineData(6, false)]
    public void TheReactivationBonusNeedsTheGapBetweenPlayDaysAndIsPaidOncePerDay(int gap, bool paid)
    {
        // A gap of seven days pays and six does not, so seven is the smallest gap that qualifies.
        SaveDaysPlayed(gap);
        BootToLobby(1000, cards => Get<RuntimeConfiguration>().SetValue("Reactivation.CoinAmount", "300"));
        Assert.Equal(paid, EngineHost.Find(Reactivation) != null);
        // With the bonus set to 300, the purse goes from 1000 to 1300.
        Assert.Equal(paid ? 1300 : 1000, Get<CoinPurse>().Coins);
        if (paid)
        {
            Assert.Equal("+300", Text("ReactivationCoins"));
            Click("ReactivationCloseButton", 1);
        }
        Assert.True(LobbyIn);

        // A second start on the same day pays nothing more.
        Reboot();
        Assert.Null(EngineHost.Find(Reactivation));
        Assert.Equal(paid ? 1300 : 1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void AWonRoundOnASecondPlayDayAsksForARatingAndOpensTheRatePage()
    {
        // A saved adult age skips the gate. One play day three days ago makes today the second
        // play day.
        Save("identity", "{\"Age\":30}");
        SaveDaysPlayed(3);
        World.Build(data);
        // Building without BootToLobby starts the tutorial round.
        EngineHost.Run(5);
        // The tutorial round, won by its pattern (both diagonals) over two spins.
        Spin(CardRank.Ace, CardRank.Seven, CardRank.King, CardRank.Ace, CardRank.Three);
        foreach (string card in new[] { "Card_1_1", "Card_2_2", "Card_3_3", "Card_2_4", "Card_1_5" })
        {
            Click(card);
        }
        EngineHost.Run(3);
        Spin(CardRank.Six, CardRank.Ten, CardRank.Nine, CardRank.Seven, CardRank.Five);
        foreach (string card in new[] { "Card_5_1", "Card_4_2", "Card_4_4", "Card_5_5" })
        {
            Click(card);
        }
        EngineHost.Run(15);
        // The won round returns to the lobby, where the rating flow starts.
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);

        Assert.NotNull(EngineHost.Find("QualityPromptDialog"));
        Assert.Equal("Are you enjoying the game?", Text("QualityPromptDialogText"));
        // The click blocker stays up while the prompts run and is gone once the flow ends.
        Assert.NotNull(EngineHost.Find("AwardClickBlocker"));
        Click("EnjoyYesButton", 1);
        Assert.Null(EngineHost.Find("QualityPromptDialog"));
        Assert.NotNull(EngineHost.Find("RatePromptDialog"));
        Click("RateYesButton", 1);
        Assert.Null(EngineHost.Find("RatePromptDialog"));
        Assert.Contains(EngineHost.Log, l => l.Contains("open rate page"));
        // Accepting the rating opts out of any later prompt.
        Assert.True(Get<SeenFlags>().HasSeen("RatingOptOut"));
        Assert.Null(EngineHost.Find("AwardClickBlocker"));
    }

    [Fact]
    public void TheRatingFlowEndsWhenAFollowUpDialogIsUnassigned()
    {
        BootToLobby(1000);
        // The manager is found among all live objects. First throws if none exists.
        RatingDialogManager rating = EngineHost.AllObjects.Select(g => g.GetComponent<RatingDialogManager>()).First(r => r != null);
        int completed = 0;
        rating.PostGameAwardStepComplete += (sender, e) => completed++;
        DateTime today = DateTime.UtcNow.Date;
        // The install day three days ago, four consecutive play days and one win make the player
        // eligible for a first prompt.
        Get<PlayerStatistics>().InstallDate = today.AddDays(-3);
        Get<PlayerStatistics>().DaysPlayed = Enumerable.Range(0, 4).Select(i => today.AddDays(i - 3)).ToList();
        Get<PlayerProgression>().TotalRoundsWon = 1;

        // First time: the quality prompt, with no follow-up for "yes", is closed.
        rating.QualityPromptDialog.SatisfiedDialog = null;
        rating.BeginPostGameAwardStep(true);
        EngineHost.Run(1);
        Click("QualityCloseButton", 1);
        Assert.Equal(1, completed);

        // Later, with an opinion chosen: the review dialog, with no quality prompt, is closed.
        Get<GenericDataStore>().SetData("ratings_last_displayed", new RatingSchedule.LastSeenData { Valid = true, DayPlayed = today.AddDays(-3), RoundsWon = 1 }.Serialize());
        Get<SeenFlags>().MarkSeen(RatingDialogManager.CHOSE_OPINION_KEY);
        Get<PlayerProgression>().TotalRoundsWon = 4;
        rating.QualityPromptDialog = null;
        rating.BeginPostGameAwardStep(true);
        EngineHost.Run(1);
        Click("ReviewCloseButton", 1);
        Assert.Equal(2, completed);
    }

    [Fact]
    public void TheRatingScheduleRules()
    {
        // The world is built but not taken to the lobby. The schedule is only queried here.
        World.Build(data);
        EngineHost.Run(5);
        RatingSchedule schedule = Get<RatingSchedule>();
        RuntimeConfiguration config = Get<RuntimeConfiguration>();
        PlayerStatistics stats = Get<PlayerStatistics>();
        PlayerProgression progression = Get<PlayerProgression>();
        bool first = false;
        // assumingWin counts the round about to be won. first reports whether this would be the
        // first prompt.
        Func<bool, bool> eligible = assumingWin => schedule.IsEligibleToRate(out first, assumingWin);
        DateTime today = DateTime.UtcNow.Date;
        // Sets n consecutive play days ending today, with install on the first. For example,
        // playDays(2) gives install yesterday and days [yesterday, today].
        Action<int> playDays = n =>
        {
            stats.InstallDate = today.AddDays(1 - n);
            stats.DaysPlayed = Enumerable.Range(0, n).Select(i => today.AddDays(i + 1 - n)).ToList();
        };

        // First time: two play days since install and one win (the round about to be won counts).
        playDays(2);
        progression.TotalRoundsWon = 0;
        Assert.False(eligible(false));
        Assert.True(eligible(true));
        progression.TotalRoundsWon = 1;
        Assert.True(eligible(false));
        Assert.True(first);
        playDays(1);
        Assert.False(eligible(false));
        playDays(2);

        // Config: a higher win minimum, the experiment's off variants, the master switch.
        config.SetValue("RatingPrompt.MinimumRoundsWon", "2");
        Assert.False(eligible(false));
        // Setting null clears the override, so the default minimum applies again.
        config.SetValue("RatingPrompt.MinimumRoundsWon", null);
        foreach (string variant in new[] { "0", "1" })
        {
            config.SetValue("Experiments.Core_1", variant);
            Assert.False(eligible(false));
        }
        // Of the experiment's variants, only "2" leaves the prompt on.
        config.SetValue("Experiments.Core_1", "2");
        Assert.True(eligible(false));
        config.SetValue("RatingPromptEnabled", "0");
        Assert.False(eligible(false));
        config.SetValue("RatingPromptEnabled", null);

        // "Later": the repeat needs three more wins and more than two play days from that day on.
        schedule.RemindLater();
        Assert.False(eligible(false));
        Assert.False(first);
        // The last prompt was three days ago at one win. playDays(4) leaves three play days after
        // it, more than two. Three wins are only two more, so they fail, and four wins pass.
        Get<GenericDataStore>().SetData("ratings_last_displayed", new RatingSchedule.LastSeenData { Valid = true, DayPlayed = today.AddDays(-3), RoundsWon = 1 }.Serialize());
        playDays(4);
        progression.TotalRoundsWon = 3;
        Assert.False(eligible(false));
        progression.TotalRoundsWon = 4;
        Assert.True(eligible(false));
        Assert.False(first);
        // A last prompt yesterday leaves only today after it, so the repeat is not yet due.
        Get<GenericDataStore>().SetData("ratings_last_displayed", new RatingSchedule.LastSeenData { Valid = true, DayPlayed = today.AddDays(-1), RoundsWon = 1 }.Serialize());
        Assert.False(eligible(false));

        // "No" (or rating) opts out for good.
        schedule.OptOut();
        Assert.False(eligible(false));
    }

    [Fact]
    public void TheSettingsMenuSwitchesPanesMutesAndMailsAndTheMutesStayAfterARestart()
    {
        BootToLobby(1000);
        Click("SettingsButton", 1);
        // The version text is "v" plus the bundle version.
        Assert.Equal("v" + CurrentBundleVersion.version, Text("VersionText"));
        Click("SoundButton");
        Click("HapticsButton");
        Assert.True(SoundSingleton.Instance.GetComponent<SoundManager>().Muted);
        Assert.True(HapticsManager.Instance.Muted);
        // Muting sound drops the global AudioListener volume to zero, and unmuting brings it back
        // to 1.
        Assert.Equal(0f, AudioListener.volume);

        // Opening a sub-pane replaces the top pane, so its buttons are gone.
        Click("ConnectButton", 1);
        Assert.Contains("settings: Connect pane", World.Describe());
        Assert.Null(EngineHost.Find("SoundButton"));
        Click("ConnectBackButton", 1);
        Click("HowToButton", 1);
        Assert.Contains("settings: HowTo pane", World.Describe());
        Click("HowToBackButton", 1);
        Click("EmailUsButton");
        // The mail link is URL-encoded and carries the player's install id in its body.
        Assert.Contains(EngineHost.Log, l => l.StartsWith("Log: OpenURL: mailto:support@example.com?subject=Feedback&body=Tell%20us%20what%20you%20think%3A")
            && l.Contains("User%20ID%3A%20" + Get<Identity>().InstallId));
        Click("SettingsCloseButton", 1);
        Assert.Null(EngineHost.Find("SettingsMenu"));

        // Both mutes persist across a restart.
        Reboot();
        Assert.True(SoundSingleton.Instance.GetComponent<SoundManager>().Muted);
        Assert.True(HapticsManager.Instance.Muted);
        Click("SettingsButton", 1);
        Assert.Contains("settings: Top pane, sound muted, haptics muted", World.Describe());
        Click("SoundButton");
        Assert.False(SoundSingleton.Instance.GetComponent<SoundManager>().Muted);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void TheBackKeyAsksBeforeQuittingAndOnlyYesQuits()
    {
        // The alert list and canned answer are static, so they are reset before the test and
        // cleared after it.
        Device.NativeAlert.Shown.Clear();
        Device.NativeAlert.Answer = null;
        BootToLobby(1000);
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Device.NativeAlert.Alert alert = Assert.Single(Device.NativeAlert.Shown);
        Assert.Equal(new[] { "Quit", "Do you want to quit the game?", "Yes", "No" }, new[] { alert.Title, alert.Message, alert.PositiveButton, alert.NegativeButton });
        // Pressing the negative button closes the alert without quitting.
        Device.NativeAlert.Press(false);
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Application.Quit"));

        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        // A second back press shows a fresh alert, the second in the list.
        Assert.Equal(2, Device.NativeAlert.Shown.Count);
        Device.NativeAlert.Press(true);
        Assert.Contains(EngineHost.Log, l => l.Contains("Application.Quit"));
        Device.NativeAlert.Shown.Clear();
    }

    [Fact]
    public void TextsComeFromTheLanguageFileFollowACultureChangeAndPickPluralForms()
    {
        LocalizationManager localization = LocalizationManager.Instance;
        // The culture is static, so finally restores it for the other tests.
        localization.CurrentCultureCode = "en-US";
        try
        {
            BootToLobby(12345, age: -1);
            // en-US groups thousands with a comma.
            Assert.Equal("12,345", Text("Coins"));
            Assert.Equal("How old are you?", Text("AgeGateQuestion"));

            // No German file: English texts, German number format.
            localization.CurrentCultureCode = "de-DE";
            Assert.Equal("12.345", Text("Coins"));
            Assert.Equal("How old are you?", Text("AgeGateQuestion"));

            // A missing key shows itself; replacements pick plural forms by the number.
            TextLocalizer text = EngineHost.Find("AgeGateQuestion").GetComponent<TextLocalizer>();
            // An unknown key is shown as its own text. A "{n:a|b}" slot picks a form by the
            // number: with two forms 1 gives the first, and with three forms 0, 1 and more give
            // the first, second and third.
            text.Key = "{0} {0:card|cards}, {1:no|one|many} left";
            text.SetReplacements(1, 0);
            Assert.Equal("1 card, no left", Text("AgeGateQuestion"));
            // With 2 and 5, the plural card form and "many" are picked.
            text.SetReplacements(2, 5);
            Assert.Equal("2 cards, many left", Text("AgeGateQuestion"));
        }
        finally
        {
            localization.CurrentCultureCode = "en-US";
        }
    }
}
