// Stand-in for the iOS native plugin's iCloud key-value store: kept in memory (iCloudManager.Data, test-readable and -settable); init succeeds and requests answer at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iCloudData
{
	public iCloudData(string key, string stringValue)
	{
		this.key = key;
		this.stringValue = stringValue;
	}

	public string key;
	public string stringValue;
}

public class iCloudManager
{
	public static readonly iCloudManager instance = new iCloudManager();

	/// <summary>Test-readable and -settable: the stored key-value pairs.</summary>
	public static readonly Dictionary<string, string> Data = new Dictionary<string, string>();

	public event Action<ISN_Result> OnCloundInitAction = delegate { };
	public event Action OnCloundDataChangedAction = delegate { };
	public event Action<iCloudData> OnCloudDataReceivedAction = delegate { };

	public void init()
	{
		Debug.Log("iCloud stand-in: init");
		OnCloundInitAction(new ISN_Result(true));
	}

	/// <summary>Answers with the stored value, or a null value when the key was never set.</summary>
	public void requestDataForKey(string key)
	{
		string value;
		Data.TryGetValue(key, out value);
		OnCloudDataReceivedAction(new iCloudData(key, value));
	}

	public void setString(string key, string value)
	{
		Data[key] = value;
		Debug.Log("iCloud stand-in: set " + key + " (" + (value == null ? 0 : value.Length) + " chars)");
	}
}
