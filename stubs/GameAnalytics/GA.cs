// Stand-in for GameAnalytics (v1 API): settings and API objects always exist; events are logged.
using UnityEngine;

public static class GA
{
	public static readonly GA_Settings SettingsGA = new GA_Settings();
	public static readonly GA_API API = new GA_API();

	internal static void Record(string entry)
	{
		Debug.Log("GameAnalytics stand-in: " + entry + " [area: " + SettingsGA.CustomArea + "]");
	}
}

public class GA_Settings
{
	/// <summary>Off by default.</summary>
	public bool DebugMode { get; set; }
	public string CustomArea { get; private set; }
	public string Build { get; set; }

	public void SetCustomArea(string customArea)
	{
		CustomArea = customArea;
	}

	public void SetCustomUserID(string customUserID)
	{
		// Nothing reads the user id back; the stand-in only takes the call.
	}
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_Business Business = new GA_Business();
	public readonly GA_User User = new GA_User();
}

public class GA_Design
{
	public void NewEvent(string eventName)
	{
		GA.Record("design " + eventName);
	}

	public void NewEvent(string eventName, float eventValue)
	{
		GA.Record("design " + eventName + " " + eventValue);
	}
}

public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount)
	{
		GA.Record("business " + eventName + " " + amount + " " + currency);
	}
}

public class GA_User
{
	public enum Gender
	{
		Unknown
	}

	public void NewUser(Gender gender, int birthYear)
	{
		GA.Record("user " + gender + " " + birthYear);
	}
}

/// <summary>The GameAnalytics system tracker prefab's component; the stand-in only exists.</summary>
public class GA_SystemTracker : MonoBehaviour
{
}
