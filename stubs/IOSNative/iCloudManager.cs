// Stand-in for the iOS native plugin's iCloud key-value store: nothing is kept (a set is logged); init succeeds and a request answers at once with no value.
using System;
using UnityEngine;

public class iCloudData
{
	public iCloudData(string stringValue)
	{
		this.stringValue = stringValue;
	}

	public string stringValue;
}

public class iCloudManager
{
	public static readonly iCloudManager instance = new iCloudManager();

	public event Action<ISN_Result> OnCloundInitAction = delegate { };
	public event Action OnCloundDataChangedAction = delegate { };
	public event Action<iCloudData> OnCloudDataReceivedAction = delegate { };

	public void init()
	{
		Debug.Log("iCloud stand-in: init");
		OnCloundInitAction(new ISN_Result(true));
	}

	public void requestDataForKey(string key)
	{
		OnCloudDataReceivedAction(new iCloudData(null));
	}

	public void setString(string key, string value)
	{
		Debug.Log("iCloud stand-in: set " + key + " (" + (value == null ? 0 : value.Length) + " chars)");
	}
}
