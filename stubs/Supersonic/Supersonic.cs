// Stand-in for the Supersonic rewarded-video SDK: a video is available once initialized (unless AdStandIns.NoFill) and is watched to the end at once.
using System;
using UnityEngine;

namespace Supersonic
{
	public static class Agent
	{
		private static bool rewardedVideoInitialized;

		public static void start()
		{
			Debug.Log("Supersonic stand-in: start");
		}

		/// <summary>
		/// Empty here, as is onResume; the real SDK passes the app's pause and resume on to its
		/// native side.
		/// </summary>
		public static void onPause()
		{
		}

		public static void onResume()
		{
		}

		public static void initRewardedVideo(string appKey, string userId)
		{
			Debug.Log("Supersonic stand-in: init rewarded video, app key " + appKey + ", user " + userId);
			rewardedVideoInitialized = true;
		}

		public static bool isRewardedVideoAvailable()
		{
			return rewardedVideoInitialized && !AdStandIns.NoFill;
		}

		/// <summary>Opens, rewards and closes the video at once, in that order.</summary>
		public static void showRewardedVideo(string placementName)
		{
			if (!isRewardedVideoAvailable())
			{
				return;
			}
			Debug.Log("Supersonic stand-in: rewarded video shown at " + placementName);
			SupersonicEvents.RaiseOpened();
			SupersonicEvents.RaiseRewarded(new SupersonicPlacement());
			SupersonicEvents.RaiseClosed();
		}
	}
}

public static class SupersonicEvents
{
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent = delegate { };
	public static event Action onRewardedVideoAdOpenedEvent = delegate { };
	public static event Action onRewardedVideoAdClosedEvent = delegate { };
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent = delegate { };

	internal static void RaiseOpened()
	{
		onRewardedVideoAdOpenedEvent();
	}

	internal static void RaiseRewarded(SupersonicPlacement placement)
	{
		onRewardedVideoAdRewardedEvent(placement);
	}

	internal static void RaiseClosed()
	{
		onRewardedVideoAdClosedEvent();
	}
}

public class SupersonicPlacement
{
}

public class SupersonicError
{
}
