using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AmplitudeNS.MiniJSON;

/// <summary>
/// The per-key store that version "1.0" saved to: a flat JSON object of key to text value in
/// one file. Components read their old values from it once and delete them.
/// </summary>
public class LegacySaveData
{
	public const string VERSION = "1.0";

	private readonly string path;
	private readonly Dictionary<string, object> values;

	public LegacySaveData(string path)
	{
		this.path = path;
		values = (File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null)
			?? new Dictionary<string, object>();
	}

	public bool HasData
	{
		get { return values.Count > 0; }
	}

	public bool HasKey(string key)
	{
		return values.ContainsKey(key);
	}

	/// <summary>
	/// Only version "1.0" exists, which kept every value as plain text.
	/// </summary>
	public string GetString(string key, string defaultValue, string version)
	{
		object value;
		if (!values.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public int GetInt(string key, int defaultValue, string version)
	{
		int result;
		return int.TryParse(GetString(key, null, version), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
	}

	/// <summary>
	/// Stored as 1/0 or true/false.
	/// </summary>
	public bool GetBool(string key, bool defaultValue, string version)
	{
		string text = GetString(key, null, version);
		int number;
		bool result;
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
		{
			return number != 0;
		}
		return bool.TryParse(text, out result) ? result : defaultValue;
	}

	/// <summary>
	/// Removes the key from the file; the file goes when the last key does.
	/// </summary>
	public void DeleteKey(string key)
	{
		if (!values.Remove(key))
		{
			return;
		}
		if (values.Count == 0)
		{
			File.Delete(path);
		}
		else
		{
			File.WriteAllText(path, Json.Serialize(values));
		}
	}
}
