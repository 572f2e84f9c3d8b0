/*
 * Rewarded-ad entry point: a scene singleton that hands availability checks and display to a
 * replaceable IIncentivizedAdProvider. It re-raises the provider's click and finish callbacks as
 * its own AdClicked and AdDisplayed events, with itself as sender. Providers pass the nested
 * AdClickedEventArgs and AdDisplayedEventArgs as event data.
 */
using System;
using UnityEngine;

public class IncentivizedAdManager : MonoBehaviour {
	private static IncentivizedAdManager instance;

	/// <summary>
	/// Starting with an empty delegate means raising the event needs no null check when nothing is
	/// subscribed.
	/// </summary>
	public event EventHandler AdClicked = delegate { };

	public event EventHandler AdDisplayed = delegate { };

	public static IncentivizedAdManager Instance
	{
		get { return instance; }
	}

	public IIncentivizedAdProvider IncentivizedAdProvider { get; set; }

	public string[] AdColonyZoneIds { get; set; }

	public bool IsAdAvailable(string location, out string network)
	{
		network = null;
		// With no provider this returns false and leaves network null.
		return IncentivizedAdProvider != null && IncentivizedAdProvider.IsAdAvailable(location, out network);
	}

	public void ShowAd(string location)
	{
		if (IncentivizedAdProvider != null) {
			// The Adjust event is sent before the provider is asked, whether or not an ad actually
			// appears.
			AdjustAnalytics.Instance.SendEvent("rewarded_video");
			IncentivizedAdProvider.ShowAd(location, OnAdClicked, OnAdDisplayed);
		}
	}

	private void OnAdClicked(object sender, EventArgs e)
	{
		AdClicked(this, e);
	}

	private void OnAdDisplayed(object sender, EventArgs e)
	{
		AdDisplayed(this, e);
	}

	private void Awake()
	{
		// The first instance to wake keeps the static slot, and later instances do not replace it.
		if(instance == null){
			instance = this;
		}
	}

	public class AdDisplayedEventArgs : EventArgs
	{
		public bool Success { get; private set; }
		public string Network { get; private set; }
		public TimeSpan Duration { get; private set; }

		public AdDisplayedEventArgs(bool success, string network, TimeSpan duration)
		{
			Success = success;
			Network = network;
			Duration = duration;
		}
	}

	public class AdClickedEventArgs : EventArgs
	{
		public string Network { get; private set; }

		public AdClickedEventArgs(string network)
		{
			Network = network;
		}
	}
}
