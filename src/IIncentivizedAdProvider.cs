using System;

/// <summary>
/// A rewarded-video source behind IncentivizedAdManager. ShowAd reports a click through onClicked
/// (IncentivizedAdManager.AdClickedEventArgs) and the end of the ad through onFinished
/// (IncentivizedAdManager.AdDisplayedEventArgs).
/// </summary>
public interface IIncentivizedAdProvider
{
	bool IsAdAvailable(string location, out string network);

	void ShowAd(string location, EventHandler onClicked, EventHandler onFinished);
}
