/*
 * Starts Supersonic: it initializes each configured network, starts the agent, requests rewarded
 * video and installs the Supersonic provider on IncentivizedAdManager.
 * IncentivizedAdManager.Instance must already exist when Initialize runs. A failed init is retried
 * after FailedAdRetrySeconds, and rewarded video is initialized again after every displayed ad.
 * Pause and resume reach the agent only after initialization.
 */
using Supersonic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupersonicInitializer : MonoBehaviour
{
	[Serializable]
	public class Settings
	{
		public Settings(Settings other)
		{
			AppKeyIOS = other.AppKeyIOS;
			AppKeyAndroid = other.AppKeyAndroid;
			AppKeyAmazon = other.AppKeyAmazon;
		}

		public string AppKeyAndroid;
		public string AppKeyAmazon;
		public string AppKeyIOS;


		public string AppKey
		{
			// Returns the Android key on every platform.
			get { return AppKeyAndroid; }
		}
	}

	public Settings CurrentSettings;
	public SupersonicNetwork[] Networks;
	
	public float FailedAdRetrySeconds = 10.0f;
	
	private bool _initialized;

	public void Initialize()
	{
		foreach (var network in Networks)
		{
			network.Initialize();
		}

		Agent.start();

		LoadAd();
		
		IncentivizedAdManager.Instance.AdDisplayed += OnAdDisplayed;
		IncentivizedAdManager.Instance.IncentivizedAdProvider = new SupersonicIncentivizedAdProvider();
		
		_initialized = true;
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!_initialized)
		{
			return;
		}

		if (isPaused)
		{
			Agent.onPause();
		}
		else
		{
			Agent.onResume();
		}
	}

	private void LoadAd()
	{
		SupersonicEvents.onRewardedVideoInitFailEvent += OnAdFailedToLoad;
		Agent.initRewardedVideo(GetAppKey(), PlayerSingleton.Get<Identity>().InstallId);
	}

	private void OnAdFailedToLoad(SupersonicError error)
	{
		// Unsubscribing before the retry keeps LoadAd from stacking a second fail handler each
		// time.
		SupersonicEvents.onRewardedVideoInitFailEvent -= OnAdFailedToLoad;
		StartCoroutine(ReloadAd(FailedAdRetrySeconds));
	}

	private IEnumerator ReloadAd(float delay)
	{
		yield return new WaitForSeconds(delay);

		LoadAd();
	}

	private void OnAdDisplayed(object sender, EventArgs e)
	{
		// This re-init does not register the fail handler, so a failure here is not retried.
		Agent.initRewardedVideo(GetAppKey(), PlayerSingleton.Get<Identity>().InstallId);
	}

	private string GetAppKey()
	{
		// A runtime configuration value overrides the serialized key.
		return PlayerSingleton.Get<RuntimeConfiguration>().GetValue("AdIds.Supersonic.AppKey", CurrentSettings.AppKey);
	}
}
