/*
 * Drives the game's start sequence end to end. Each test builds a world on the data directory, can
 * run a hook, and then lets the engine host run five frames so startup can finish. The tests cover
 * fetched config against the starting coins when the server is off, and a round saved and resumed
 * across a second boot in the same directory. They also cover damaged or legacy save files,
 * ignored config keys and a suppressed sign-in flag.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenteNix.GameServices;

/// <summary>Start and save/resume, through the host's boot scene and the config server stand-in.</summary>
public class StartupTests : WorldTest
{
    /// <summary>
    /// The server is stopped before the base teardown, even in tests that never started it.
    /// </summary>
    public override void Dispose()
    {
        World.StopServer();
        base.Dispose();
    }

    /// <summary>
    /// The hook runs after the world is built but before any frame. Settings it changes, such as
    /// ignored config keys, are therefore in place when startup reads them.
    /// </summary>
    private static void Boot(string data, Action beforeStart = null)
    {
        World.Build(data);
        if (beforeStart != null)
        {
            beforeStart();
        }
        EngineHost.Run(5);
    }

    [Fact]
    public void StartRunsToCompletionWithServerConfigAndOpensTheSavedTutorialRound()
    {
        World.StartServer();
        Boot(data);
        Assert.True(World.Startup.IsStartupComplete);
        // With the server running, its config sets the purse to 5000 coins. Without the server, or
        // with the key ignored, the purse holds 1000.
        Assert.Equal(5000, Get<CoinPurse>().Coins);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
        Assert.True(Get<PersistentGameState>().CurrentState != null);
    }

    [Fact]
    public void PlayerDataAndTheRoundInProgressComeBackOnTheNextStart()
    {
        World.StartServer();
        Boot(data);
        // Spending 1234 of the 5000 coins, a spin and a card tap leave state for the second boot
        // to restore: 3766 coins, the first-spin tutorial step, a used first card in column 1 and
        // 13 remaining spins.
        Get<CoinPurse>().ModifyModelCoins(-1234);
        Assert.True(EngineHost.Click("SpinButton"));
        EngineHost.Run(3);
        Assert.True(EngineHost.Click("Card_1_1"));
        EngineHost.Run(1);
        string installId = Get<Identity>().InstallId;
        int sessions = Get<PlayerStatistics>().TotalSessions;
        EngineHost.Frame();

        // The second boot reuses the same data directory, so everything asserted below must come
        // from what the first run saved.
        Boot(data);
        Assert.Equal(5000 - 1234, Get<CoinPurse>().Coins);
        Assert.Equal(installId, Get<Identity>().InstallId);
        // The install id must stay the same and the session count must rise by exactly one.
        Assert.Equal(sessions + 1, Get<PlayerStatistics>().TotalSessions);
        Assert.True(Get<FTUE>().StepIsComplete(FTUEStep.FirstSpin));
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
        GameState round = Get<PersistentGameState>().CurrentState;
        Assert.True(round.BoardState.Column1[0].Used);
        Assert.Equal(13, round.RemainingSpins);
    }

    [Fact]
    public void ASecondLoadInTheSameRunKeepsEachPlayedDayOnce()
    {
        Boot(data);
        // Running Initialize a second time on the same persistence must not record today again.
        World.Startup.Persistence.Initialize();
        Assert.Single(Get<PlayerStatistics>().DaysPlayed);
    }

    [Fact]
    public void WithoutTheServerStartStillCompletesOnTheStartingCoins()
    {
        Boot(data);
        Assert.True(World.Startup.IsStartupComplete);
        Assert.Contains(EngineHost.Log, l => l.Contains("Couldn't fetch config"));
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void DamagedSaveFileStartsThatComponentAfresh()
    {
        Directory.CreateDirectory(data);
        // The JSON is cut off mid-object, so only the coin component falls back to the starting
        // 1000. Startup still completes.
        File.WriteAllText(Path.Combine(data, "coins.json"), "{\"version\":\"2.0\",\"data\":{\"amount\":12");
        Boot(data);
        Assert.True(World.Startup.IsStartupComplete);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void IgnoredConfigKeysAreNotApplied()
    {
        World.StartServer();
        Boot(data, () => World.Startup.ConfigIgnores = new[] { "StartingCoins" });
        Assert.True(World.Startup.IsStartupComplete);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void SuppressedSignInIsSkippedAndStartStillCompletes()
    {
        Directory.CreateDirectory(data);
        // The flag is stored under the game-services key in the generic data store file. With it
        // set, no sign-in line may reach the log.
        File.WriteAllText(Path.Combine(data, "generic-data-store.json"),
            "{\"version\":\"2.0\",\"data\":{\"" + GameServices.SUPPRESS_LOGIN_DATA_KEY + "\":true}}");
        Boot(data);
        Assert.True(World.Startup.IsStartupComplete);
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("signed in"));
    }

    [Fact]
    public void LegacySaveIsMigratedOnce()
    {
        Directory.CreateDirectory(data);
        string legacy = Path.Combine(data, GamePersistence.LEGACY_FILE_NAME);
        // The legacy format holds coins as a string. After boot the purse holds 777, and the
        // legacy file is either gone or no longer mentions coins, so a later boot cannot add them
        // again.
        File.WriteAllText(legacy, "{\"coins\":\"777\"}");
        Boot(data);
        Assert.Equal(777, Get<CoinPurse>().Coins);
        Assert.False(File.Exists(legacy) && File.ReadAllText(legacy).Contains("coins"));
    }
}
