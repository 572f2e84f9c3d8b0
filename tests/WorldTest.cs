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

    /// <summary>The player's component of that type.</summary>
    protected static T Get<T>() where T : MonoBehaviour
    {
        return World.Player.GetComponent<T>();
    }

    /// <summary>
    /// Boots with the tutorial round won (Classic: one level) and the given coins; beforeLobbyIn runs
    /// once the lobby is built, before it comes on screen.
    /// </summary>
    protected void BootToLobby(int coins, Action<SwipableCardCollection> beforeLobbyIn = null)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "progression.json"),
            "{\"version\":\"2.0\",\"data\":{\"progression-states\":{\"Classic\":{\"Unlocked\":true,\"CompletedLevelsCount\":1}}}}");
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

    /// <summary>The lobby's card of that deck, or null.</summary>
    protected static LevelCardProgression Card(string deck)
    {
        return EngineHost.AllObjects.Select(g => g.GetComponent<LevelCardProgression>()).FirstOrDefault(c => c != null && c.DeckData.deckName == deck);
    }

    /// <summary>Drags the lobby's cards by dx (world units; one card is 10 to the left) and lets them settle.</summary>
    protected static void SwipeLobby(float dx)
    {
        GameObject swipeArea = EngineHost.Find("SwipeArea");
        Func<float, Vector3> at = x => Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
        EngineHost.MousePosition = at(0);
        swipeArea.SendMessage("OnMouseDown");
        EngineHost.Frame();
        EngineHost.MousePosition = at(dx);
        swipeArea.SendMessage("OnMouseDrag");
        swipeArea.SendMessage("OnMouseUp");
        EngineHost.Run(1);
    }
}
