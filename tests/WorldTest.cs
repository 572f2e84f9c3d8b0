using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A test on the host's world in a fresh temporary data folder, removed (with the engine's objects) afterwards.</summary>
public abstract class WorldTest : IDisposable
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public virtual void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(data))
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>Writes the save file of the component with that serialization key, as GamePersistence does.</summary>
    protected void Save(string key, string dataJson)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, key + ".json"), "{\"version\":\"2.0\",\"data\":" + dataJson + "}");
    }

    /// <summary>
    /// The saved runtime config (key, value, ...) the next boot starts on: values read before a screen
    /// is built. A config server answering on its port replaces it.
    /// </summary>
    protected void SaveConfig(params string[] keyValues)
    {
        var values = new System.Collections.Generic.Dictionary<string, object>();
        for (int i = 0; i < keyValues.Length; i += 2)
        {
            values[keyValues[i]] = keyValues[i + 1];
        }
        Save("runtime-configuration", AmplitudeNS.MiniJSON.Json.Serialize(values));
    }

    /// <summary>The text of the active object of that name (null when there is none).</summary>
    protected static string Text(string name)
    {
        GameObject obj = EngineHost.Find(name);
        return obj != null ? obj.GetComponent<TextMesh>().text : null;
    }

    /// <summary>
    /// Boots with Classic at the given completed levels (default: the tutorial round won), the given
    /// coins and age (adult by default, so the age gate stays shut; -1: never asked); beforeLobbyIn
    /// runs once the lobby is built, before it comes on screen.
    /// </summary>
    protected void BootToLobby(int coins, Action<SwipableCardCollection> beforeLobbyIn = null, int completedLevels = 1, int age = 30)
    {
        Save("progression", "{\"progression-states\":{\"Classic\":{\"Unlocked\":true,\"CompletedLevelsCount\":" + completedLevels + "}}}");
        Save("coins", "{\"amount\":" + coins + "}");
        Save("identity", "{\"Age\":" + age + "}");
        World.Build(data);
        SwipableCardCollection cards = null;
        for (int i = 0; i < 300 && cards == null; i++)
        {
            EngineHost.Frame();
            cards = Collection();
        }
        if (beforeLobbyIn != null)
        {
            beforeLobbyIn(cards);
        }
        EngineHost.Run(5);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
    }

    protected static SwipableCardCollection Collection()
    {
        return EngineHost.AllObjects.Select(g => g.GetComponent<SwipableCardCollection>()).FirstOrDefault(c => c != null);
    }

    /// <summary>The lobby's card of that deck, or null.</summary>
    protected static LevelCardProgression Card(string deck)
    {
        return EngineHost.AllObjects.Select(g => g.GetComponent<LevelCardProgression>()).FirstOrDefault(c => c != null && c.DeckData.deckName == deck);
    }

    /// <summary>The player's component of that type.</summary>
    protected static T Get<T>() where T : MonoBehaviour
    {
        return World.Player.GetComponent<T>();
    }

    /// <summary>A fresh data folder (but for an adult age, so no age gate) boots into the tutorial's preset round.</summary>
    protected void Boot()
    {
        Save("identity", "{\"Age\":30}");
        World.Build(data);
        EngineHost.Run(5);
        Assert.Equal(World.BoardScene, World.StateSwitch.CurrentState);
    }

    protected static void Click(string name, float wait = 0.5f)
    {
        Assert.True(EngineHost.Click(name), "nothing clickable named " + name);
        EngineHost.Run(wait);
    }

    /// <summary>Spins with the given reels (ReelManager's own pick-specific switch) and lets them stop.</summary>
    protected static void Spin(params CardRank[] reels)
    {
        ReelManager manager = World.Round.board.Reels;
        manager.shouldPickSpecific = reels.Length > 0;
        manager.specificRanks = reels;
        WaitForSpinButton();
        Click("SpinButton", 3f);
    }

    /// <summary>Until the buttons are back (the tutorial's messages hold them for a few seconds).</summary>
    protected static void WaitForSpinButton()
    {
        for (int i = 0; i < 300 && !SpinButtonReady; i++)
        {
            EngineHost.Frame();
        }
        Assert.True(SpinButtonReady);
    }

    protected static bool SpinButtonReady
    {
        get { return EngineHost.Find("SpinButton").GetComponent<Button>().Clickable; }
    }

    /// <summary>The tutorial's pattern is both diagonals: A 7 K A 3 on the first spin, then 6 10 - 7 5; Card_5_5 is left.</summary>
    protected static void MatchTheTutorialPatternButOne()
    {
        Spin(CardRank.Ace, CardRank.Seven, CardRank.King, CardRank.Ace, CardRank.Three);
        foreach (string card in new[] { "Card_1_1", "Card_2_2", "Card_3_3", "Card_2_4", "Card_1_5" })
        {
            Click(card);
        }
        EngineHost.Run(3);
        Spin(CardRank.Six, CardRank.Ten, CardRank.Nine, CardRank.Seven, CardRank.Five);
        Click("Card_5_1");
        Click("Card_4_2");
        Click("Card_4_4");
    }

    /// <summary>Drags the lobby's cards by dx (world units; one card is 10 to the left) and lets them settle.</summary>
    protected static void SwipeLobby(float dx)
    {
        Assert.True(EngineHost.Drag("SwipeArea", dx));
        EngineHost.Run(1);
    }
}
