/*
 * Configures AdColony when the component starts, pauses the game while a video plays, and credits
 * coins after a successful V4VC result. Start hides the optional touch veil, subscribes three
 * AdColony events and calls Configure with the Android app ID, the Android zone IDs and a version
 * string. OnDestroy removes the same three handlers. OnVideoStarted saves the time scale before
 * setting it to zero, and OnVideoFinished restores it, so the two calls must come in pairs.
 */
using UnityEngine;

public class AdColonyInit : MonoBehaviour
{
    public string AndroidAppID;
    public string[] AndroidZoneIDs;

    public string IOSAppID;
    public string[] IOSZoneIDs;
    
    public GameObject TouchVeil;

    private float previousTimescale = 1;
    
    public string AppVersion
    {
        get
        {
            // With a bundle version of 1.2, the result is "version:1.2,store:google".
            string version = "version:" + CurrentBundleVersion.version;
            version += ",store:google";
            return version;
        }
    }
    
    public string AppID
    {
        get
        {
            return AndroidAppID;
        }
    }

    public string[] ZoneIDs
    {
        get
        {
            return AndroidZoneIDs;
        }
    }


    #region UNITY_CALLBACKS
    
	private void Start()
	{
        if (TouchVeil != null)
        {
            // Moves the veil to the main camera's position, plus its own local offset, plus the
            // near clip distance along z.
            TouchVeil.transform.position = Camera.main.transform.position + TouchVeil.transform.localPosition + new Vector3(0, 0, Camera.main.nearClipPlane);
            TouchVeil.SetActive(false);
        }

        AdColony.OnVideoStarted += OnVideoStarted;
        AdColony.OnVideoFinished += OnVideoFinished;
		AdColony.OnV4VCResult += OnV4VCResult;

        AdColony.Configure(AppVersion, AppID, ZoneIDs);
	}

	private void OnDestroy()
	{
        AdColony.OnVideoStarted -= OnVideoStarted;
        AdColony.OnVideoFinished -= OnVideoFinished;
		AdColony.OnV4VCResult -= OnV4VCResult;
	}

	#endregion // UNITY_CALLBACKS

	private void OnV4VCResult(bool success, string name, int amount)
	{
		if (success)
		{
			Debug.Log("V4VC Success; name: <" + name + ">; amount: <" + amount + ">");
			// Adds the rewarded amount to the player's coin purse, which requires the player
			// singleton to carry a CoinPurse component.
			PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(amount, false);
        }
		else
		{
			Debug.Log("V4VC Failure");
        }
    }

    private void OnVideoStarted()
    {
        previousTimescale = Time.timeScale;
        Time.timeScale = 0;
        if (TouchVeil != null)
        {
            TouchVeil.SetActive(true);
        }
	}

    private void OnVideoFinished(bool adShown)
    {
        if (TouchVeil != null)
        {
            TouchVeil.SetActive(false);
        }
        Time.timeScale = previousTimescale;
        // Orientation is set back to portrait after every video, whether or not an ad was shown.
        Screen.orientation = ScreenOrientation.Portrait;
	}
}
