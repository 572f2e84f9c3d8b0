/*
 * Creates the AdMob banner at most once per component, on a screen transition-in, unless a stored
 * ad-availability date in UTC ticks still lies ahead.
 */
using System;
using UnityEngine;

public class BannerShower : MonoBehaviour
{
	private bool created = false;

	private void OnScreenTransitionIn()
	{
		var availableUntil = PlayerSingleton.Get<SeenFlags>().LastSeen("AdAvailabilityDate");
		if (availableUntil != -1L && DateTime.UtcNow < new DateTime(availableUntil, DateTimeKind.Utc)) {
			return;
		}

		if(!created) { 
			created = true; 
			AdMobController.Instance.CreateBanner();
		}
	}
}
