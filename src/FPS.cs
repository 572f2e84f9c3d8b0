using UnityEngine;

/// <summary>
/// Shows the average frame rate over each half-second window in the attached GUIText.
/// </summary>
public class FPS : MonoBehaviour
{
	float updateInterval = 0.5f;
	
	float accum = 0f; // FPS accumulated over the interval
	float frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	
	void Start()
	{
		if (! GetComponent<GUIText>())
		{
			print ("FramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}

		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Dividing timeScale by deltaTime gives the game-time rate, so at timeScale 0 the display
		// reads 0.
		accum += (Time.timeScale/Time.deltaTime);
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if(timeleft <= 0.0)
		{
			// display two fractional digits (f2 format)
			GetComponent<GUIText>().text = "" + (accum/frames).ToString("f2");
			// Resetting to the full interval drops any overshoot, so windows drift slightly longer
			// than 0.5 s.
			timeleft = updateInterval;
            accum = 0.0F;
			frames = 0;
		}
	}
}
