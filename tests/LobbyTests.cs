/*
 * Drives the lobby through clicks and run frames. Starting a deck charges its ante and opens the
 * board scene, and section tabs slide their panels. Ante costs come from overrides and per-deck
 * config keys. Locked decks refuse to start, and a player short of the ante is offered bonus
 * coins, then a rewarded video that grants a play.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The lobby ("CardSelector"): choosing a deck, the ante, the short-of-coins path, the post-game steps.</summary>
public class LobbyTests : WorldTest
{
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
        // The free-coins tab activates only panel 1 and moves it to its OpenY; the cards tab
        // reverses both.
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
            // Classic matches the deck 0, level 1 override (40). Garden's own AnteCost.1.0 key
            // (25) beats its override (60). Ocean matches no override and falls back to AnteCost
            // (70).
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
        // Playing Classic charges its 40: 1000 − 40 = 960.
        Assert.Equal(960, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void ALockedDeckCannotBeStarted()
    {
        BootToLobby(1000);
        // The swipe moves focus from Classic to Garden, which is still locked.
        SwipeLobby(-10);

        Assert.Equal("Garden", Get<PlayerProgression>().currentDeck.deckName);
        Assert.False(Card("Garden").Unlocked);
        // The refused click leaves both the scene and the purse untouched.
        Assert.False(EngineHost.Click("PlayButton"));
        EngineHost.Run(3);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void ShortOfCoinsOffersBonusCoinsThenAFreePlayForAnAd()
    {
        // 50 coins cannot cover the ante, so the first press opens the bonus-coins offer instead
        // of starting.
        BootToLobby(50);
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(1);
        Assert.NotNull(EngineHost.Find("BonusCoinsDoinker"));
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(50, Get<CoinPurse>().Coins);

        // With the bonus coins already taken, the lobby offers a rewarded video instead.
        Get<Appointments>().Fulfill(World.BonusCoinsKey);
        // Hiding the doinker lets the next Find show whether the second press brings it back.
        EngineHost.Find("BonusCoinsDoinker").SetActive(false);
        Assert.True(EngineHost.Click("PlayButton"));
        EngineHost.Run(1);
        Assert.Null(EngineHost.Find("BonusCoinsDoinker"));
        Assert.Contains(EngineHost.Log, l => l.Contains("ads:w2e:lobby:available"));
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(50, Get<CoinPurse>().Coins);

        // The watched ad gives a free play.
        Assert.True(EngineHost.Click("W2EButton"));
        EngineHost.Run(3);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
        Assert.Equal(50, Get<CoinPurse>().Coins);
    }
}
