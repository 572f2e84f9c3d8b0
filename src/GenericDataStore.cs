/*
 * Keeps arbitrary key/value pairs in one dictionary that the game serialization system saves under
 * a fixed key. Serialize hands out the live dictionary and Deserialize adopts the caller's, so
 * neither makes a copy. Setting null removes the key, and every change calls MarkDirty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericDataStore : GameSerializableComponent
{
	public override string SerializationKey { get { return "generic-data-store"; } }

	public object GetData(string key, object defaultValue = null)
	{
		object value;
		return serialized.TryGetValue(key, out value) ? value : defaultValue;
	}

	public bool GetBool(string key, bool defaultValue)
	{
		object value = GetData(key);
		// A stored value that is not a bool makes this cast throw InvalidCastException.
		return value == null ? defaultValue : (bool)value;
	}

	public void SetData(string key, object obj)
	{
		if (obj == null)
		{
			RemoveData(key);
		}
		else
		{
			serialized[key] = obj;
			MarkDirty();
		}
	}

	public void RemoveData(string key)
	{
		serialized.Remove(key);
		MarkDirty();
	}

	public override Dictionary<string, object> Serialize()
	{
		return serialized;
	}

	public override void Deserialize(Dictionary<string, object> serialized)
	{
		this.serialized = serialized;
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		Deserialize(serialized);

		// This data was originally saved outside of the game serializables system
		if (version == "1.0")
		{
			string[] keys = {"SocialNetworking.loginReward", "SocialNetworking.tellFriend", "installed"};
			foreach (string key in keys)
			{
				if (SaveData.HasKey(key))
				{
					SetData(key, SaveData.GetBool(key, false, version));
					SaveData.DeleteKey(key);
				}
			}
		}
	}

	private Dictionary<string, object> serialized = new Dictionary<string, object>();
}
