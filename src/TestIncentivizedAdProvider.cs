/*
 * Provider whose availability and outcome are set through properties. ShowAd synchronously raises
 * an optional click, then a finish with ShowSucceeds, NetworkName and Duration. By default the ad
 * is available and succeeds, the network is "Test", the duration is zero and no click is raised.
 */
using System;

public class TestIncentivizedAdProvider : IIncentivizedAdProvider
{
	public bool AdAvailable { get; set; }

	public bool ShowSucceeds { get; set; }

	public string NetworkName { get; set; }

	public TimeSpan Duration { get; set; }

	public bool SimulateClick { get; set; }

	public TestIncentivizedAdProvider()
	{
		AdAvailable = true;
		ShowSucceeds = true;
		NetworkName = "Test";
		Duration = TimeSpan.Zero;
	}

	public bool IsAdAvailable(string location, out string network)
	{
		network = NetworkName;
		return AdAvailable;
	}

	public void ShowAd(string location, EventHandler onClicked, EventHandler onFinished)
	{
		if (SimulateClick)
		{
			onClicked(this, new IncentivizedAdManager.AdClickedEventArgs(NetworkName));
		}
		onFinished(this, new IncentivizedAdManager.AdDisplayedEventArgs(ShowSucceeds, NetworkName, Duration));
	}
}
