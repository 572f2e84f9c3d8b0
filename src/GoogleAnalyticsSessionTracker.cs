using UnityEngine;

public class GoogleAnalyticsSessionTracker : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		StartSession();
	}

	/// <summary>
	/// Pausing ends the session and resuming opens a new one, so time spent in the background is
	/// never counted as play.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause == true)
		{
			StopSession();
		}
		else
		{
			StartSession();
		}
	}

	void OnApplicationQuit()
	{
		StopSession();
	}


	private void StartSession()
	{
		// The instance can be missing at startup or teardown, so each call checks it rather than
		// assuming it exists.
		if (GoogleAnalyticsV4.getInstance() != null)
		{
			GoogleAnalyticsV4.getInstance().StartSession();
		}
	}

	private void StopSession()
	{
		if (GoogleAnalyticsV4.getInstance() != null)
		{
			GoogleAnalyticsV4.getInstance().StopSession();
			// Normally, the hits will be dispatched at the next device tick
			// This is a forced dispatch so we do it before the end of the frame, before the system shuts down
			GoogleAnalyticsV4.getInstance().DispatchHits();
		}

	}
}
