using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lobby ("CardSelector"): choosing a deck, the ante, the short-of-coins path, the post-game steps.</summary>
public class LobbyTests : WorldTest
{
    private static LevelCardProgression Card(string deck)
    {
        return EngineHost.AllObjects.Select(g => g.GetComponent<LevelCardProgression>()).First(c => c != null && c.DeckData.deckName == deck);
    }

    [Fact]
    public void PlayOnTheFocusedDeckPaysTheAnteAndOpensTheBoard()
    {
        BootToLobby(1000);
        Assert.Equal("Classic", Get<PlayerProgression>().currentDeck.deckName);
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(3);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
        Assert.Equal(1000 - World.LobbyAnte, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void SectionTabsOpenTheirPanels()
    {
        BootToLobby(1000);
        CardSelectorPanel[] panels = EngineHost.AllObjects.Select(g => g.GetComponent<CardSelectorSectionsController>()).First(c => c != null).Panels;
        Assert.True(EngineHost.Click("FreeCoinsTab"));
        EngineHost.Run(1);
        Assert.Equal(new[] { false, true }, panels.Select(p => p.IsActive));
        Assert.Equal(panels[1].OpenY, panels[1].transform.position.y);
        Assert.True(EngineHost.Click("CardsTab"));
        EngineHost.Run(1);
        Assert.Equal(new[] { true, false }, panels.Select(p => p.IsActive));
        Assert.Equal(panels[1].ClosedY, panels[1].transform.position.y);
    }

    [Fact]
    public void AnAnteOverrideMatchesDeckAndLevelAndReadsOnlyItsOwnKey()
    {
        BootToLobby(1000, cards =>
        {
            RuntimeConfiguration config = Get<RuntimeConfiguration>();
            config.SetValue("AnteCost", "70");
            config.SetValue("AnteCost.1.0", "25");
            cards.AnteConfig.Overrides = new[]
            {
                new AnteConfigVO.Override { DeckIndex = 0, LevelIndex = 1, AnteCost = 40 },
                new AnteConfigVO.Override { DeckIndex = 1, LevelIndex = 0, AnteCost = 60 },
                new AnteConfigVO.Override { DeckIndex = 2, LevelIndex = 1, AnteCost = 5 },
            };
        });
        Func<string, string> cost = deck => Card(deck).CostText.GetComponent<TextMesh>().text;
        Assert.Equal("ante 40", cost("Classic"));
        Assert.Equal("ante 25", cost("Garden"));
        Assert.Equal("ante 70", cost("Ocean"));

        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(3);
        Assert.Equal(960, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void ALockedDeckCannotBeStarted()
    {
        BootToLobby(1000);
        GameObject swipeArea = EngineHost.Find("SwipeArea");
        Func<float, Vector3> at = x => Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
        EngineHost.MousePosition = at(0);
        swipeArea.SendMessage("OnMouseDown");
        EngineHost.Frame();
        EngineHost.MousePosition = at(-10);
        swipeArea.SendMessage("OnMouseDrag");
        swipeArea.SendMessage("OnMouseUp");
        EngineHost.Run(1);

        Assert.Equal("Garden", Get<PlayerProgression>().currentDeck.deckName);
        Assert.False(Card("Garden").Unlocked);
        Assert.False(EngineHost.Click("PlayButton"));
        EngineHost.Run(3);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void ShortOfCoinsOffersBonusCoinsThenWatchToEarn()
    {
        BootToLobby(50);
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(1);
        Assert.NotNull(EngineHost.Find("BonusCoinsDoinker"));
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(50, Get<CoinPurse>().Coins);

        // With the bonus coins already taken, the lobby offers a rewarded video instead.
        Get<Appointments>().Fulfill(World.BonusCoinsKey);
        EngineHost.Find("BonusCoinsDoinker").SetActive(false);
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(1);
        Assert.Null(EngineHost.Find("BonusCoinsDoinker"));
        Assert.Contains(EngineHost.Log, l => l.Contains("ads:w2e:lobby:available"));
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(50, Get<CoinPurse>().Coins);
    }

    private class Step : IPostGameAwardStep
    {
        public readonly List<string> Log;
        public readonly string Name;
        public Step(string name, List<string> log) { Name = name; Log = log; }
        public event EventHandler PostGameAwardStepComplete;
        public void BeginPostGameAwardStep(bool hadAwards) { Log.Add(Name + " begins"); }
        public void Complete() { Log.Add(Name + " done"); PostGameAwardStepComplete(this, EventArgs.Empty); }
    }

    [Fact]
    public void PostGameStepsRunOneAfterAnotherAndHoldPlayUntilTheLastEnds()
    {
        var log = new List<string>();
        Step first = new Step("first", log), second = new Step("second", log);
        BootToLobby(1000, cards =>
        {
            cards.RegisterPostGameAwardStep(first);
            cards.RegisterPostGameAwardStep(second);
            cards.RegisterPostGameAwardStep(first);
        });
        Assert.Equal(new[] { "second begins" }, log);

        second.Complete();
        EngineHost.Run(1);
        Assert.Equal(new[] { "second begins", "second done", "first begins" }, log);
        Assert.NotNull(EngineHost.Find("AwardClickBlocker"));
        EngineHost.Click("PlayButton");
        EngineHost.Run(3);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);

        first.Complete();
        EngineHost.Run(1);
        Assert.Null(EngineHost.Find("AwardClickBlocker"));
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(3);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
    }
}
