/*
 * Configures AdColony from serialized per-platform settings, then gives the resulting zone lists
 * to the AdMob fallback and to the incentivized ad manager before it announces that initialization
 * is done. The Settings and Platform copy constructors clone the zone arrays, so a copy does not
 * share arrays with its source.
 */
using System;
using System.Linq;
using UnityEngine;

public class AdColonyInitializer : MediationNetwork
{
    private const string IOS_CLIENT_OPTIONS_FORMAT = "{0}";
    private const string ANDROID_CLIENT_OPTIONS_FORMAT = "version:{0},store:google";
    private const string AMAZON_CLIENT_OPTIONS_FORMAT = "version:{0},store:amazon";

    [Serializable]
    public class Settings
    {
        [Serializable]
        public class Platform
        {
            public string AppId;
            public string[] ZoneIds;
            public string[] V4vcZoneIds;

            public Platform(Platform other)
            {
                AppId = other.AppId;
                ZoneIds = other.ZoneIds.Clone() as string[];
                V4vcZoneIds = other.V4vcZoneIds.Clone() as string[];
            }
        }

        public Platform IosPlatform;
        public Platform AndroidPlatform;
        public Platform AmazonPlatform;

        public Settings(Settings other)
        {
            IosPlatform = new Platform(other.IosPlatform);
            AndroidPlatform = new Platform(other.AndroidPlatform);
            AmazonPlatform = new Platform(other.AmazonPlatform);
        }
    }

    public Settings PlatformSettings;

    public override void Initialize()
    {
        var format = IOS_CLIENT_OPTIONS_FORMAT;
        var platform = PlatformSettings.IosPlatform;
        // The iOS choice above is overwritten here, so the Android format and settings are always
        // the ones used.
        format = ANDROID_CLIENT_OPTIONS_FORMAT;
        platform = PlatformSettings.AndroidPlatform;

		// Regular and V4VC zone IDs are registered in one array: with ZoneIds {a} and V4vcZoneIds
		// {b}, Configure receives {a, b}.
		AdColony.Configure(string.Format(format, CurrentBundleVersion.version), platform.AppId, platform.ZoneIds.Concat(platform.V4vcZoneIds).ToArray());

        AdMobController.Instance.AdColonyFallbackZoneIds = platform.ZoneIds;
        IncentivizedAdManager.Instance.AdColonyZoneIds = platform.V4vcZoneIds;

        // Fires only after both managers have received their zone IDs.
        DispatchInitialized(this, EventArgs.Empty);
    }
}
