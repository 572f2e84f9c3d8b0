/*
 * Records Supersonic rewarded-video opened, rewarded and closed callbacks as flags, and raises
 * Clicked and Closed from them inside Update. Each handler unsubscribes itself after firing once,
 * so a tracker serves a single ad view. After the close, it waits GRACE_PERIOD seconds before
 * raising Closed, so a reward arriving just after the close still counts as success.
 */
using System;
using Soomla.Profile;
using UnityEngine;

public class SupersonicEventTracker: MonoBehaviour
{
	public static readonly float GRACE_PERIOD = 0.25f;

	private bool succeeded = false;
	private bool clicked = false;
	private bool processedClicked = false;
	private bool closed = false;
	private bool inGracePeriod;
	private float gracePeriodStartTime = 0;

	public event EventHandler Clicked = delegate { };

	public event EventHandler<ClosedEventArgs> Closed = delegate { };

	private void Awake()
	{
		SupersonicEvents.onRewardedVideoAdRewardedEvent += OnSupersonicV4VCSuccess;
		SupersonicEvents.onRewardedVideoAdClosedEvent += OnSupersonicV4VCClosed;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += OnSupersonicV4VCClicked;
	}

	private void OnSupersonicV4VCSuccess(SupersonicPlacement placement)
	{
		SupersonicEvents.onRewardedVideoAdRewardedEvent -= OnSupersonicV4VCSuccess;
		succeeded = true;
	}

	private void OnSupersonicV4VCClicked()
	{
		SupersonicEvents.onRewardedVideoAdOpenedEvent -= OnSupersonicV4VCClicked;
		clicked = true;

	}

	private void OnSupersonicV4VCClosed()
	{
		SupersonicEvents.onRewardedVideoAdClosedEvent -= OnSupersonicV4VCClosed;
		closed = true;
	}

	private void Update()
	{
		if (clicked)
		{
			clicked = false;
			processedClicked = true;
			Clicked(this, EventArgs.Empty);
		}

		if (closed)
		{
			closed = false;
			// If the ad was never opened, the opened handler is removed here, since it never
			// removed itself.
			if (!processedClicked)
			{
				SupersonicEvents.onRewardedVideoAdOpenedEvent -= OnSupersonicV4VCClicked;
			}
			inGracePeriod = true;
			gracePeriodStartTime = Time.time;
		}

		// For example, a close seen at Time.time 10.0 raises Closed on the first Update at 10.25
		// or later.
		if (inGracePeriod && Time.time >= gracePeriodStartTime + GRACE_PERIOD)
		{
			inGracePeriod = false;
			// Without a reward by the end of the grace period, the reward handler is removed and
			// Closed reports failure.
			if (!succeeded)
			{
				SupersonicEvents.onRewardedVideoAdRewardedEvent -= OnSupersonicV4VCSuccess;
			}
			Closed(this, new ClosedEventArgs(succeeded));
		}
	}

	public class ClosedEventArgs : EventArgs
	{
		public ClosedEventArgs(bool succeeded)
		{
			Succeeded = succeeded;
		}

		public bool Succeeded { get; set; }
	}
}
