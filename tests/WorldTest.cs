using System;
using System.IO;
using UnityEngine;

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
}
