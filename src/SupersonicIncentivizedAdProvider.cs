/*
 * Supersonic version of IIncentivizedAdProvider. Availability comes straight from the SDK, and
 * each ShowAd creates an AdView that owns one show attempt. AdView spawns a fresh
 * SupersonicEventTracker object, relays its Clicked as AdClickedEventArgs, and relays its Closed
 * as AdDisplayedEventArgs carrying success and elapsed time, then destroys the tracker object.
 */
using Supersonic;
using System;

public class SupersonicIncentivizedAdProvider : IIncentivizedAdProvider
{
	private static readonly string NETWORK_NAME = "Supersonic";

	public bool IsAdAvailable(string location, out string network)
	{
		// The network name is reported even when no video is available.
		network = NETWORK_NAME;
		return Agent.isRewardedVideoAvailable();
	}


	public void ShowAd(string location, EventHandler onClicked, EventHandler onFinished)
	{
		// The location string is passed to the SDK as the placement name.
		var adView = new AdView() { PlacementName = location, OnClicked = onClicked, OnFinished = onFinished };
		adView.Start();
	}

	private class AdView
	{
		public static readonly float REWARD_TIMEOUT = 2.0f;

		private DateTime startTime;
		private SupersonicEventTracker eventTracker;

		public string PlacementName { get; set; }

		public EventHandler OnClicked { get; set; }

		public EventHandler OnFinished { get; set; }

		public void Start()
		{
			// Availability is checked again. If the video is gone, failure is reported at once
			// with zero duration and no tracker is created.
			if (Agent.isRewardedVideoAvailable())
			{
				startTime = DateTime.UtcNow;
				// The tracker is created before showing, so it is already subscribed when the SDK
				// callbacks arrive.
				eventTracker = GameObjectUtils.InstantiateNew("SupersonicEventTracker", null, typeof(SupersonicEventTracker)).GetComponent<SupersonicEventTracker>();

				eventTracker.Clicked += OnEventTrackerClicked;
				eventTracker.Closed += OnEventTrackerClosed;

				Agent.showRewardedVideo(PlacementName);
			}
			else
			{
				OnFinished(this, new IncentivizedAdManager.AdDisplayedEventArgs(false, NETWORK_NAME, TimeSpan.Zero));
			}
		}

		private void OnEventTrackerClicked(object sender, EventArgs e)
		{
			(sender as SupersonicEventTracker).Clicked -= OnEventTrackerClicked;
			OnClicked(this, new IncentivizedAdManager.AdClickedEventArgs(NETWORK_NAME));
		}

		private void OnEventTrackerClosed(object sender, SupersonicEventTracker.ClosedEventArgs e)
		{
			(sender as SupersonicEventTracker).Closed -= OnEventTrackerClosed;
			UnityEngine.Object.Destroy(eventTracker.gameObject);
			// Duration is the wall-clock time from Start to the tracker's Closed, including its
			// grace period.
			OnFinished(this, new IncentivizedAdManager.AdDisplayedEventArgs(e.Succeeded, NETWORK_NAME, DateTime.UtcNow - startTime));
		}
	}
}
