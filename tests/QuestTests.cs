using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AmplitudeNS.MiniJSON;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using QuestType = DailyQuests.QuestType;

/// <summary>
/// Daily quests (the lobby's button and dialog, the post-game step, generation, config overrides,
/// the day rollover, the reward) and the Play Games quests' button. The day is the quest set's own
/// stored date: tests save or move it, the clock is the machine's.
/// </summary>
public class QuestTests : WorldTest
{
    public override void Dispose()
    {
        PlayGamesPlatform.ClaimableQuestReward = null;
        base.Dispose();
    }

    private static DailyQuests Quests { get { return DailyQuests.Instance; } }

    /// <summary>Config values set to "true" (as the config server would send them).</summary>
    private static void Enable(params string[] keys)
    {
        foreach (string key in keys)
        {
            Get<RuntimeConfiguration>().SetValue(key, "true");
        }
    }

    /// <summary>A saved quest set: (type, difficulty, progress) triples; complete quests were already seen complete.</summary>
    private void SaveQuests(DateTime date, bool collected, params object[] quests)
    {
        var set = new DailyQuests.QuestSet { Date = date, Collected = collected, Seen = true, Quests = new DailyQuests.Quest[quests.Length / 3] };
        for (int i = 0; i < set.Quests.Length; i++)
        {
            int progress = (int)quests[3 * i + 2];
            set.Quests[i] = new DailyQuests.Quest { Type = (QuestType)quests[3 * i], Difficulty = (int)quests[3 * i + 1], CurrentProgress = progress, SeenComplete = progress > 0 };
        }
        Save("daily-quests", Json.Serialize(new Dictionary<string, object> { { "current-quests", set.Serialize() } }));
    }

    private static bool DialogOpen<T>() where T : Dialog
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Any(d => d.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AWonRoundCompletesQuestsTheLobbyShowsThemAndCollectPaysTheReward()
    {
        SaveQuests(DateTime.Now.Date, false, QuestType.Slingos, 0, 0, QuestType.Levels, 0, 0, QuestType.CoinScore, 2, 0);
        Boot();
        Enable("DailyQuests.Enabled");
        MatchTheTutorialPatternButOne();
        Assert.Equal(new[] { 1, 0, 0 }, Quests.CurrentQuests.Quests.Select(q => q.CurrentProgress));
        Assert.True(EngineHost.Click("Card_5_5"));
        EngineHost.Run(15);

        // Back in the lobby the post-game step opens the dialog on the newly completed quests.
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.True(DialogOpen<DailyQuestsDialog>());
        Assert.Equal("Complete 1 single line", Text("Quest1Text"));
        Assert.Equal(new[] { "1/1", "1/1", "3/3" }, new[] { Text("Quest1Progress"), Text("Quest2Progress"), Text("Quest3Progress") });
        Assert.Equal("prize 500 coins", Text("QuestPrize"));
        Assert.StartsWith("new quests in ", Text("QuestsTimeLeft"));
        Assert.All(Quests.CurrentQuests.Quests, q => Assert.True(q.SeenComplete));
        Assert.NotNull(EngineHost.Find("AwardClickBlocker"));

        int coins = Get<CoinPurse>().Coins;
        Click("CollectButton", 3);
        Assert.Equal(coins + 500, Get<CoinPurse>().Coins);
        Assert.True(Quests.CurrentQuests.Collected);
        Assert.StartsWith("all collected, new quests in ", Text("QuestsDoneTimeLeft"));
        Assert.Null(EngineHost.Find("CollectButton"));

        // Closing the dialog ends the post-game step and frees the lobby.
        Click("QuestsCloseButton", 1);
        Assert.False(DialogOpen<DailyQuestsDialog>());
        Assert.Null(EngineHost.Find("AwardClickBlocker"));

        // The next day (the set's stored date moved back a day) brings new quests within a second.
        Quests.ForceSetCurrentQuestsDate(DateTime.Now.Date.AddDays(-1));
        EngineHost.Run(1.1f);
        Assert.Equal(DateTime.Now.Date, Quests.CurrentQuests.Date);
        Assert.False(Quests.CurrentQuests.Collected);
        Assert.All(Quests.CurrentQuests.Quests, q => Assert.Equal(0, q.CurrentProgress));
    }

    [Fact]
    public void AClaimedPlatformQuestPaysItsCoinsWithTheAwardDialog()
    {
        PlayGamesPlatform.ClaimableQuestReward = Encoding.UTF8.GetBytes("{\"coins\":250}");
        BootToLobby(1000, cards => Enable("PlatformQuests.Enabled", "DailyQuests.Enabled"));
        Assert.Null(EngineHost.Find("DailyQuestsButton"));
        Assert.NotNull(EngineHost.Find("PlatformQuestsButtonBadge"));

        Click("PlatformQuestsButton", 1);
        Assert.Equal(1250, Get<CoinPurse>().Coins);
        Assert.True(DialogOpen<CoinAwardDialog>());
        Assert.Equal("+250 coins", Text("CoinAwardDialog(Clone)"));
        Assert.Null(EngineHost.Find("PlatformQuestsButtonBadge"));

        Click("CollectCoinsButton", 2);
        Assert.False(DialogOpen<CoinAwardDialog>());
        Click("PlatformQuestsButton", 1);
        Assert.Equal(1250, Get<CoinPurse>().Coins);
        Assert.Contains(EngineHost.Log, l => l.Contains("quests UI shown, nothing to claim"));
    }

    [Fact]
    public void NewPlayersGetEasyQuestsOthersAnyDifficultyTheirDecksAllow()
    {
        BootToLobby(1000);
        Func<int, List<DailyQuests.Quest>> generate = n => Enumerable.Range(0, n).SelectMany(i =>
        {
            Quests.GenerateNewQuests();
            Assert.Equal(DailyQuests.QUESTS_PER_DAY, Quests.CurrentQuests.Quests.Select(q => q.Type).Distinct().Count());
            return Quests.CurrentQuests.Quests;
        }).ToList();
        // Easy only below 7 completed levels or 1000 coins (the player has 1 level and 1000 coins).
        Assert.All(generate(10), q => Assert.Equal(0, q.Difficulty));

        Get<RuntimeConfiguration>().SetValue("DailyQuests.ForcedEasy.LevelCount", "1");
        List<DailyQuests.Quest> quests = generate(60);
        // One deck is unlocked, so an unlock quest asks for one (difficulty 0 of 1, 2, 3).
        Assert.Contains(quests, q => q.Type == QuestType.DeckUnlocks);
        Assert.All(quests.Where(q => q.Type == QuestType.DeckUnlocks), q => Assert.Equal(0, q.Difficulty));
        Assert.Equal(new[] { 0, 1, 2 }, quests.Select(q => q.Difficulty).Distinct().OrderBy(d => d));
    }

    [Fact]
    public void ServerValuesOverrideRequirementsActivityAndRewards()
    {
        SaveConfig("DailyQuests.Objective.PlayGames", "{\"requirements\":[2,4,6]}",
            "DailyQuests.Objective.Slingos", "{\"active\":false}",
            "DailyQuests.Objective.Levels", "{\"requirements\":[1.5,2,3]}",
            "DailyQuests.RewardPoints", "2,3,4",
            "DailyQuests.Rewards", "[{\"minimum-points\":6,\"coins\":700},{\"minimum-points\":9,\"coins\":900}]");
        SaveQuests(DateTime.Now.Date, false, QuestType.PlayGames, 0, 1, QuestType.Levels, 0, 1, QuestType.FullCards, 0, 1);
        BootToLobby(1000);

        Assert.Equal(4, Quests.GetObjectiveAmount(QuestType.PlayGames, 1));
        // Requirements that are not whole numbers are dropped (logged) and the scene's stay.
        Assert.Equal(1, Quests.GetObjectiveAmount(QuestType.Levels, 0));
        Assert.Contains(EngineHost.Log, l => l.Contains("InvalidCastException"));
        // The raised requirement makes a quest seen complete incomplete again.
        DailyQuests.Quest[] saved = Quests.CurrentQuests.Quests;
        Assert.Equal(new[] { false, true, true }, saved.Select(q => q.SeenComplete));
        Assert.False(Quests.IsQuestSetComplete(Quests.CurrentQuests));
        Assert.Equal(6, Quests.GetRewardPoints(Quests.CurrentQuests));
        Assert.Equal(700, Quests.GetQuestSetReward(Quests.CurrentQuests));
        Assert.Equal(900, Quests.GetRewardTier(11).Coins);
        Assert.Null(Quests.GetRewardTier(5));

        for (int i = 0; i < 20; i++)
        {
            Quests.GenerateNewQuests();
            Assert.DoesNotContain(Quests.CurrentQuests.Quests, q => q.Type == QuestType.Slingos);
        }
    }

    [Theory]
    [InlineData(0, false, true)]
    [InlineData(1, true, true)]
    [InlineData(1, false, false)]
    public void YesterdaysQuestsAreReplacedUnlessCompleteAndUnpaid(int progress, bool collected, bool replaced)
    {
        DateTime yesterday = DateTime.Now.Date.AddDays(-1);
        SaveQuests(yesterday, collected, QuestType.PlayGames, 0, progress, QuestType.Levels, 0, progress, QuestType.FullCards, 0, progress);
        BootToLobby(1000, cards => Enable("DailyQuests.Enabled"));
        DailyQuests.QuestSet set = Quests.CurrentQuests;
        Assert.Equal(replaced ? DateTime.Now.Date : yesterday, set.Date);
        Assert.Equal(replaced ? 0 : 3, set.Quests.Count(q => q.CurrentProgress > 0));

        if (!replaced)
        {
            // The finished set waits to be paid; once collected the next check brings the day's quests.
            Click("DailyQuestsButton", 1);
            Click("CollectButton", 2);
            Assert.Equal(1500, Get<CoinPurse>().Coins);
            Assert.Equal(DateTime.Now.Date, Quests.CurrentQuests.Date);
            Assert.False(Quests.CurrentQuests.Collected);
            Assert.NotNull(EngineHost.Find("CollectButtonDisabled"));
        }
    }

    [Fact]
    public void TheLobbyButtonWaitsOutALoadWithNoQuestSet()
    {
        BootToLobby(1000, cards => Enable("DailyQuests.Enabled"));
        Quests.Deserialize(new Dictionary<string, object>());
        Assert.Null(Quests.CurrentQuests);
        Assert.Null(EngineHost.Find("DailyQuestsButtonBadge"));

        // The refresh loop issues a new set within a second, and the button shows its countdown.
        EngineHost.Run(1.1f);
        Assert.NotNull(Quests.CurrentQuests);
        Assert.NotNull(EngineHost.Find("QuestTimerText"));
    }

    [Fact]
    public void TheRewardIsCollectedOnceEvenAfterARestart()
    {
        SaveQuests(DateTime.Now.Date, false, QuestType.PlayGames, 0, 1, QuestType.Levels, 0, 1, QuestType.FullCards, 0, 1);
        BootToLobby(1000, cards => Enable("DailyQuests.Enabled"));
        Assert.NotNull(EngineHost.Find("DailyQuestsButtonBadge"));
        Click("DailyQuestsButton", 1);
        Click("CollectButton", 3);
        Assert.Equal(1500, Get<CoinPurse>().Coins);
        Assert.False(EngineHost.Click("CollectButton"));
        Click("QuestsCloseButton", 1);
        Assert.Null(EngineHost.Find("DailyQuestsButtonBadge"));

        World.Build(data);
        EngineHost.Run(10);
        Click("DailyQuestsButton", 1);
        Assert.NotNull(EngineHost.Find("QuestsDoneTimeLeft"));
        Assert.Null(EngineHost.Find("CollectButton"));
        Assert.Equal(1500, Get<CoinPurse>().Coins);
    }
}
