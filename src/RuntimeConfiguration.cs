using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AmplitudeNS.MiniJSON;
using UnityEngine;

/// <summary>
/// Values the config server sent (Startup sets them), kept between sessions, read with the
/// caller's default when a key is missing or does not parse.
/// </summary>
public class RuntimeConfiguration : GameSerializableComponent
{
	/// <summary>
	/// Holds when the runtime value under Key equals Value.
	/// </summary>
	[Serializable]
	public class Constraint
	{
		public string Key;
		public string Value;

		public bool IsMet
		{
			get { return PlayerSingleton.Get<RuntimeConfiguration>().GetValue(Key, null) == Value; }
		}
	}

	private Dictionary<string, string> values = new Dictionary<string, string>();

	public override string SerializationKey { get { return "runtime-configuration"; } }

	/// <summary>
	/// Every value set from the server.
	/// </summary>
	public IEnumerable<KeyValuePair<string, string>> ModifiedValues
	{
		get { return values; }
	}

	public string GetValue(string key, string defaultValue)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public int GetIntValue(string key, int defaultValue = 0)
	{
		int result;
		return int.TryParse(GetValue(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
	}

	/// <summary>
	/// "true"/"false" in any case, or a number where non-zero is true.
	/// </summary>
	public bool GetBoolValue(string key, bool defaultValue = false)
	{
		string value = GetValue(key, null);
		bool result;
		int number;
		if (bool.TryParse(value, out result))
		{
			return result;
		}
		return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number != 0 : defaultValue;
	}

	/// <summary>
	/// "h:m:s" or "d.h:m:s".
	/// </summary>
	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
	{
		TimeSpan result;
		return TimeSpan.TryParse(GetValue(key, null), CultureInfo.InvariantCulture, out result) ? result : defaultValue;
	}

	/// <summary>
	/// A comma-separated list, e.g. "100,200,300"; any bad item gives the default.
	/// </summary>
	public IEnumerable<int> GetIntSequence(string key, IEnumerable<int> defaultValue)
	{
		string[] items = GetStringSequence(key, null) as string[];
		if (items == null)
		{
			return defaultValue;
		}
		var result = new int[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			if (!int.TryParse(items[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out result[i]))
			{
				return defaultValue;
			}
		}
		return result;
	}

	public IEnumerable<string> GetStringSequence(string key, IEnumerable<string> defaultValue)
	{
		string value = GetValue(key, null);
		return value == null ? defaultValue : value.Split(',').Select(x => x.Trim()).ToArray();
	}

	/// <summary>
	/// The value parsed as JSON; the default when missing or unreadable.
	/// </summary>
	public object GetJson(string key, object defaultValue)
	{
		string value = GetValue(key, null);
		if (value == null)
		{
			return defaultValue;
		}
		try
		{
			return Json.Deserialize(value) ?? defaultValue;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return defaultValue;
		}
	}

	/// <summary>
	/// A null value removes the key.
	/// </summary>
	public void SetValue(string key, string value)
	{
		if (value == null)
		{
			values.Remove(key);
		}
		else
		{
			values[key] = value;
		}
		MarkDirty();
	}

	public void RemoveAllValues()
	{
		values.Clear();
		MarkDirty();
	}

	public override Dictionary<string, object> Serialize()
	{
		return values.ToDictionary(x => x.Key, x => (object)x.Value);
	}

	public override void Deserialize(Dictionary<string, object> serialized)
	{
		values = serialized.Where(x => x.Value is string).ToDictionary(x => x.Key, x => (string)x.Value);
	}
}
