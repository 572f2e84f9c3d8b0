using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every saved component. GamePersistence loads each one by SerializationKey at start
/// and writes the ones marked dirty at the end of a frame; Flush writes at once.
/// </summary>
public abstract class GameSerializableComponent : MonoBehaviour
{
	public abstract string SerializationKey { get; }

	/// <summary>
	/// JSON-compatible form of the component's state.
	/// </summary>
	public abstract Dictionary<string, object> Serialize();

	/// <summary>
	/// Called once at start with the saved form, or an empty dictionary when nothing was saved.
	/// </summary>
	public abstract void Deserialize(Dictionary<string, object> serialized);

	/// <summary>
	/// Called instead of Deserialize when the data was written by an older version, e.g. "1.0",
	/// whose values lie in SaveData.
	/// </summary>
	public virtual void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		Deserialize(serialized);
	}

	public bool IsDirty { get; private set; }

	/// <summary>
	/// Set by GamePersistence when it loads this component; null until then.
	/// </summary>
	public GamePersistence Persistence { get; set; }

	/// <summary>
	/// The older version's per-key store; null before GamePersistence has loaded this component.
	/// </summary>
	protected LegacySaveData SaveData
	{
		get { return Persistence != null ? Persistence.LegacyData : null; }
	}

	/// <summary>
	/// The change is written at the end of the frame.
	/// </summary>
	public void MarkDirty()
	{
		IsDirty = true;
	}

	public void ClearDirty()
	{
		IsDirty = false;
	}

	/// <summary>
	/// Writes the component now. Before it has been loaded there is nothing to write over, so it
	/// only stays dirty.
	/// </summary>
	public void Flush()
	{
		MarkDirty();
		if (Persistence != null)
		{
			Persistence.Save(this);
		}
	}
}
