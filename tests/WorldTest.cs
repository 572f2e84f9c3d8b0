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

    /// <summary>Writes the save file of the component with that serialization key, as GamePersistence does.</summary>
    protected void Save(string key, string dataJson)
    {
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, key + ".json"), "{\"version\":\"2.0\",\"data\":" + dataJson + "}");
    }

    /// <summary>
    /// Boots with the tutorial round won (Classic: one level), the given coins and age (adult by
    /// default, so the age gate stays shut; -1: never asked); beforeLobbyIn runs once the lobby is
    /// built, before it comes on screen.
    /// </summary>
    protected void BootToLobby(int coins, Action<SwipableCardCollection> beforeLobbyIn = null, int age = 30)
    {
        Save("progression", "{\"progression-states\":{\"Classic\":{\"Unlocked\":true,\"CompletedLevelsCount\":1}}}");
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
}
