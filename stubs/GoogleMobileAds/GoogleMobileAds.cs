// Stand-in for Google Mobile Ads: interstitials and banners load at once (or fail with AdStandIns.NoFill); a shown interstitial opens and closes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition
	{
		Bottom
	}

	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			private List<string> parts = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				parts.Add("test device " + deviceId);
				return this;
			}

			public Builder AddKeyword(string keyword)
			{
				parts.Add("keyword " + keyword);
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tag)
			{
				parts.Add("child directed " + tag);
				return this;
			}

			public Builder SetBirthday(DateTime birthday)
			{
				parts.Add("birthday " + birthday.ToString("yyyy-MM-dd"));
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest { Description = string.Join(", ", parts.ToArray()) };
			}
		}

		public string Description { get; private set; }
	}

	public class InterstitialAd
	{
		private string adUnitId;
		private bool loaded;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public event EventHandler<EventArgs> AdLoaded = delegate { };
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad = delegate { };
		public event EventHandler<EventArgs> AdOpened = delegate { };
		public event EventHandler<EventArgs> AdClosed = delegate { };

		public void LoadAd(AdRequest request)
		{
			Debug.Log("AdMob stand-in: load interstitial " + adUnitId + " (" + request.Description + ")");
			// Both outcomes raise their event before LoadAd returns, while the real SDK raises
			// them later, after a network request; a handler attached after LoadAd returns misses
			// it here.
			if (AdStandIns.NoFill)
			{
				AdFailedToLoad(this, new AdFailedToLoadEventArgs());
				return;
			}
			loaded = true;
			AdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>The ad is shown and watched to the end at once: opened, then closed.</summary>
		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Debug.Log("AdMob stand-in: interstitial " + adUnitId + " shown");
			AdOpened(this, EventArgs.Empty);
			AdClosed(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class BannerView
	{
		private string adUnitId;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
		}

		public event EventHandler<EventArgs> AdLoaded = delegate { };
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad = delegate { };
		public event EventHandler<EventArgs> AdOpened = delegate { };

		public void LoadAd(AdRequest request)
		{
			Debug.Log("AdMob stand-in: load banner " + adUnitId + " (" + request.Description + ")");
			if (AdStandIns.NoFill)
			{
				AdFailedToLoad(this, new AdFailedToLoadEventArgs());
				return;
			}
			AdLoaded(this, EventArgs.Empty);
		}

		/// <summary>
		/// This does nothing in this stub, while the real SDK removes the banner view.
		/// </summary>
		public void Destroy()
		{
		}
	}
}
