using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AmplitudeNS.MiniJSON;
using UnityEngine;

/// <summary>
/// Loads every saved component of the scene (on active objects) and writes each one that is
/// dirty to its own JSON file under Application.persistentDataPath, named after its
/// SerializationKey.
/// </summary>
public class GamePersistence : MonoBehaviour
{
	public const string CURRENT_VERSION = "2.0";
	public const string LEGACY_FILE_NAME = "legacy-save-data.json";

	private List<GameSerializableComponent> components;

	public LegacySaveData LegacyData { get; private set; }

	/// <summary>
	/// Data from the older per-key store is imported only on the first run that has no save
	/// files of the current kind. Every component is written once after loading, so fixes made
	/// while loading (such as the session count) are kept.
	/// </summary>
	public void Initialize()
	{
		LegacyData = new LegacySaveData(Path.Combine(Application.persistentDataPath, LEGACY_FILE_NAME));
		components = FindObjectsOfType<GameSerializableComponent>().ToList();

		bool anySaved = components.Any(x => File.Exists(PathFor(x)));
		string legacyVersion = (!anySaved && LegacyData.HasData) ? LegacySaveData.VERSION : null;
		foreach (GameSerializableComponent component in components)
		{
			Load(component, legacyVersion);
		}
	}

	/// <summary>
	/// Writes one component now and clears its dirty mark.
	/// </summary>
	public void Save(GameSerializableComponent component)
	{
		try
		{
			var file = new Dictionary<string, object>
			{
				{ "version", CURRENT_VERSION },
				{ "data", component.Serialize() }
			};
			File.WriteAllText(PathFor(component), Json.Serialize(file));
			component.ClearDirty();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	public void SaveDirty()
	{
		if (components == null)
		{
			return;
		}
		foreach (GameSerializableComponent component in components)
		{
			if (component != null && component.IsDirty)
			{
				Save(component);
			}
		}
	}

	private void LateUpdate()
	{
		SaveDirty();
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveDirty();
		}
	}

	private void OnApplicationQuit()
	{
		SaveDirty();
	}

	private void Load(GameSerializableComponent component, string legacyVersion)
	{
		component.Persistence = this;
		try
		{
			var data = new Dictionary<string, object>();
			string version = legacyVersion;
			string path = PathFor(component);
			if (File.Exists(path))
			{
				var file = Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
				object value;
				if (file != null && file.TryGetValue("data", out value) && value is Dictionary<string, object>)
				{
					data = (Dictionary<string, object>)value;
					version = file.TryGetValue("version", out value) ? value as string : null;
				}
			}

			if (version == null || version == CURRENT_VERSION)
			{
				component.Deserialize(data);
			}
			else
			{
				component.DeserializeLegacy(data, version);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		component.MarkDirty();
	}

	private string PathFor(GameSerializableComponent component)
	{
		return Path.Combine(Application.persistentDataPath, component.SerializationKey + ".json");
	}
}
