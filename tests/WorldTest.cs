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

    /// <summary>
    /// Boots with Classic at the given completed levels (default: the tutorial round won) and the
    /// given coins; beforeLobbyIn runs once the lobby is built, before it comes on screen.
    /// </summary>
    protected void BootToLobby(int coins, Action<SwipableCardCollection> beforeLobbyIn = null, int completedLevels = 1)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "progression.json"),
            "{\"version\":\"2.0\",\"data\":{\"progression-states\":{\"Classic\":{\"Unlocked\":true,\"CompletedLevelsCount\":" + completedLevels + "}}}}");
        File.WriteAllText(Path.Combine(data, "coins.json"), "{\"version\":\"2.0\",\"data\":{\"amount\":" + coins + "}}");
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

    protected static LevelCardProgression Card(string deck)
    {
        return EngineHost.AllObjects.Select(g => g.GetComponent<LevelCardProgression>()).First(c => c != null && c.DeckData.deckName == deck);
    }

    /// <summary>The player's component of that type.</summary>
    protected static T Get<T>() where T : MonoBehaviour
    {
        return World.Player.GetComponent<T>();
    }
}
