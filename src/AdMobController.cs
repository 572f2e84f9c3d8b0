/*
 * Loads and shows Google Mobile Ads interstitials and a bottom banner, and decides when an
 * interstitial is due. Initialize sets the static Instance and waits for every configured
 * mediation network to report ready. It then builds one InterstitialState per configured
 * placement, each of which tries to preload an ad and reloads after close, or after a delayed
 * retry on failure. SDK callbacks only set flags; the MonoBehaviour Update drains those flags each
 * frame, logging analytics and forwarding click and close. The banner shrinks the game view by
 * zooming the orthographic camera out and filling the freed strip with a veil.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using GoogleMobileAds.Api;

public class AdMobController : MonoBehaviour
{
    [SerializeField]
    private bool testDevicesEnabled = true;

    public string[] AdColonyFallbackZoneIds { get; set; }

    /// <summary>
    /// Serialized ad unit ids: one banner unit and a list of named interstitial placements.
    /// </summary>
    [Serializable]
    public class AdUnitIds
    {
        [SerializeField]
        private AdUnit _banner;

        [SerializeField]
        private Placement[] _interstitials;

        /// <summary>
        /// Builds new AdUnit and Placement objects rather than sharing the source's nested
        /// instances.
        /// </summary>
        public AdUnitIds(AdUnitIds other)
        {
            _banner = new AdUnit(other._banner);
            _interstitials = other._interstitials.Select(x => new Placement(x)).ToArray();
        }

        public AdUnit Banner
        {
            get { return _banner; }
        }

        public Placement[] Interstitials
        {
            get { return _interstitials; }
        }

        [Serializable]
        public class Placement
        {
            [SerializeField]
            private string _name;

            [SerializeField]
            private AdUnit _adUnit;

            public Placement(Placement other)
            {
                this._name = other.Name;
                this._adUnit = new AdUnit(other.AdUnit);
            }

            public string Name
            {
                get { return _name; }
            }

            public AdUnit AdUnit
            {
                get { return _adUnit; }
            }
        }

        [Serializable]
        public class AdUnit
        {
            [SerializeField]
            private string _iosId;

            [SerializeField]
            private string _androidId;

            [SerializeField]
            private string _amazonId;

            public AdUnit(AdUnit other)
            {
                this._iosId = other._iosId;
                this._androidId = other._androidId;
                this._amazonId = other._amazonId;
            }

            /// <summary>
            /// Returns the Android id on every platform; the iOS and Amazon ids are copied but
            /// never read here.
            /// </summary>
            public string PlatformId
            {
                get
                {
                    return _androidId;
                }
            }
        }
    }
    
    /// <summary>
    /// Per-placement interstitial lifecycle. It creates and reloads one InterstitialAd. The SDK
    /// handlers below only raise flags, and Update(parent), called from the controller's Update
    /// each frame, does the work of those flags: analytics, reload and forwarding of Clicked and
    /// Closed.
    /// </summary>
    private class InterstitialState
    {
        public AdUnitIds.Placement Placement { get; set; }
        public float FailedRetrySeconds { get; set; }
        public Func<AdRequest> CreateAdRequest { get; set; }

        /// <summary>
        /// Empty default delegates let Update raise these without null checks.
        /// </summary>
        public event EventHandler Clicked = delegate { };
        public event EventHandler Closed = delegate { };

        public InterstitialAd Interstitial
        {
            get
            {
                return _interstitialInstance;
            }
        }

        /// <summary>
        /// Replaces any current ad: the old one is unhooked before Destroy so its late callbacks
        /// can't set flags on this state.
        /// </summary>
        public void Create()
        {
            if (_interstitialInstance != null)
            {
                _interstitialInstance.AdOpened -= OnClicked;
                _interstitialInstance.AdClosed -= OnClosed;
                _interstitialInstance.AdLoaded -= OnLoaded;
                _interstitialInstance.AdFailedToLoad -= OnFailedToLoad;

                _interstitialInstance.Destroy();
                _interstitialInstance = null;
            }

            // A runtime configuration value under AdIds.AdMob.Interstitial.<placement name>
            // overrides the serialized id; for placement "main" the key is
            // AdIds.AdMob.Interstitial.main.
            var placementId = PlayerSingleton.Get<RuntimeConfiguration>().GetValue(string.Format("AdIds.AdMob.Interstitial.{0}", this.Placement.Name), this.Placement.AdUnit.PlatformId);

            // With no id the ad stays null, and ShowInterstitial returns false for this placement
            // until Create runs again with an id.
            if (string.IsNullOrEmpty(placementId))
            {
                return;
            }

            _interstitialInstance = new InterstitialAd(placementId);
            _interstitialInstance.AdOpened += OnClicked;
            _interstitialInstance.AdClosed += OnClosed;
            _interstitialInstance.AdLoaded += OnLoaded;
            _interstitialInstance.AdFailedToLoad += OnFailedToLoad;
            // Loading starts right away, so a closed or failed ad is replaced before the next
            // show.
            _interstitialInstance.LoadAd(CreateAdRequest());
        }

        public void Update(AdMobController parent)
        {
            // Each flag is cleared before its work, so one SDK callback is handled once.
            if (_clicked)
            {
                _clicked = false;

                DralaNia.Count("ad_click", "google_ad", "interstitial", "-", DralaNia.AutoStandardLevelFields.AddInl("ad_source", "google_ad").AddInl("ad_type", "interstitial"));
                Clicked(this, EventArgs.Empty);
            }

            if (_closed)
            {
                _closed = false;
                // Length is the whole seconds from the last AdLoaded to this frame, so it includes
                // any time the ad sat loaded before showing.
                DralaNia.Count("ad_display", "google_ad", "interstitial", "0", DralaNia.AutoStandardLevelFields.AddInl("ad_source", "google_ad").AddInl("ad_type", "interstitial").AddInl("length", (int)(DateTime.UtcNow - _shownTime).TotalSeconds).AddInl("reward_type", "-").AddInl("reward_amount", 0));

                // The next ad is requested before Closed fires, so listeners reacting to close
                // already see a fresh load under way.
                Create();
                Closed(this, EventArgs.Empty);
            }

            if (_failed)
            {
                _failed = false;
                // The state is a plain object, so the retry coroutine runs on the controller; it
                // waits FailedRetrySeconds and then calls Create.
                parent.StartCoroutine(DelayedCreate(FailedRetrySeconds));
            }
        }

        private IEnumerator DelayedCreate(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Create();
        }

        /// <summary>
        /// Wired to the SDK's AdOpened event in Create.
        /// </summary>
        private void OnClicked(object sender, EventArgs e)
        {
            _clicked = true;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            _closed = true;
        }


        /// <summary>
        /// Load time feeds the display length logged on close.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            _shownTime = DateTime.UtcNow;
        }

        private void OnFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            _failed = true;
        }

        private bool _clicked;
        private bool _closed;
        private bool _failed;
        private InterstitialAd _interstitialInstance;
        private DateTime _shownTime;
    }

    [SerializeField]
    private AdUnitIds adUnits;

    [SerializeField]
    private string[] testDevices;

    [SerializeField]
    private string[] keywords;

    [SerializeField]
    private MediationNetwork[] mediationNetworks;

    [SerializeField]
    private Camera gameCamera;

    [SerializeField]
    private Transform bannerVeil;

    [SerializeField]
    private float failedRetrySeconds;

    /// <summary>
    /// Default rounds between interstitials; ShouldDisplayInterstitial overwrites it from runtime
    /// configuration on each call.
    /// </summary>
    [SerializeField]
    public int InterstitialRoundFrequency = 1;
    /// <summary>
    /// Fallback when runtime configuration has no PurchaseCooldownDays value.
    /// </summary>
    [SerializeField]
    public int InterstitialPurchaseCooldownDays = 7;

    public AdUnitIds AdUnits
    {
        get { return adUnits; }
        set { adUnits = value; }
    }

    /// <summary>
    /// Instance stays null until this runs. The round count captured here is the baseline for the
    /// interstitial frequency check.
    /// </summary>
    public void Initialize()
    {
        instance = this;

        initialRoundStarts = PlayerSingleton.Get<PlayerProgression>().TotalRoundsStarted;

        // Camera size, position and pixel height are saved so FitBanner can compute from the
        // unbannered view and UnfitBanner can restore it.
        if (gameCamera != null)
        {
            originalOrthoSize = gameCamera.orthographicSize;
            originalCameraPosition = gameCamera.transform.position;
            cameraHeight = gameCamera.pixelHeight;
        }

        // With no mediation networks, interstitials start immediately; otherwise
        // OnMediationNetworkInitialized starts them once the last network reports in.
        if (mediationNetworks.Length > 0)
        {
            foreach (var network in mediationNetworks)
            {
                network.Initialized += OnMediationNetworkInitialized;
                network.Initialize();
            }
        }
        else
        {
            InitializeInterstitials();
            Initialized(this, EventArgs.Empty);
        }
    }

    public bool ShowInterstitial(string placementName)
    {
        // Takes the first state with a matching placement name. An unknown name, a placement with
        // no id or an ad still loading all give false, and the caller then gets no events.
        var currentInterstitialState = interstitialStates.FirstOrDefault(x => x.Placement.Name == placementName);

        if (currentInterstitialState != null && currentInterstitialState.Interstitial != null && currentInterstitialState.Interstitial.IsLoaded())
        {
            currentInterstitialState.Interstitial.Show();
            return true;
        }

        return false;
    }

    private ICollection<InterstitialState> interstitialStates = new List<InterstitialState>();

    public void CreateBanner()
    {
        if (banner != null)
        {
            banner.AdFailedToLoad -= OnBannerFailedToLoad;
            banner.Destroy();
        }

        var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
        var placementId = runtimeConfig.GetValue("AdIds.AdMob.Banner", AdUnits.Banner.PlatformId);

        // BannerAds.Enabled defaults to true; when it is false or no id resolves, no banner is
        // made and the camera is left as it is.
        if (runtimeConfig.GetBoolValue("BannerAds.Enabled", true) && !string.IsNullOrEmpty(placementId))
        {
            banner = new BannerView(placementId, AdSize.SmartBanner, AdPosition.Bottom);
            banner.AdLoaded += OnBannerLoaded;
            banner.AdFailedToLoad += OnBannerFailedToLoad;
            banner.AdOpened += OnBannerClicked;
            banner.LoadAd(CreateAdRequest());

            // The view is fitted as soon as the request is made, not when the banner loads.
            FitBanner();
        }
    }

    public void DestroyBanner()
    {
        // Clearing the flag and stopping the named coroutine keeps a pending failed-load retry
        // from recreating the banner after it was destroyed.
        retryBannerAdLoad = false;
        StopCoroutine("DelayedCreateBanner");

        if (banner != null)
        {
            banner.AdLoaded -= OnBannerLoaded;
            banner.AdFailedToLoad -= OnBannerFailedToLoad;
            banner.AdOpened -= OnBannerClicked;
            banner.Destroy();
        }

        UnfitBanner();
    }

    /// <summary>
    /// Gates are checked in order and any one refuses: fewer than 4 completed levels,
    /// StartAdAllowed false, a purchase within the cooldown, an availability date still ahead, or a
    /// frequency of 0.
    /// </summary>
    public bool ShouldDisplayInterstitial(bool includeCurrent)
    {
        if (PlayerSingleton.Instance.GetComponent<PlayerProgression>().GetTotalNumCompletedLevels() < 4)
        {
            return false;
        }

        if (!PlayerSingleton.Instance.GetComponent<PlayerProgression>().StartAdAllowed)
        {
            return false;
        }

        // LastSeen values are used as DateTime ticks, with -1 meaning no record.
        var lastPurchase = PlayerSingleton.Get<SeenFlags>().LastSeen("LastPurchased");
        if (lastPurchase != -1)
        {
            var purchaseCooldownDays = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("PurchaseCooldownDays", InterstitialPurchaseCooldownDays);
            // Example: with a 7 day cooldown, a purchase 3.5 days ago gives TotalDays 3.5 < 7 and
            // no ad.
            var storeCooldownElapsed = DateTime.UtcNow - new DateTime(lastPurchase, DateTimeKind.Utc);

            if (storeCooldownElapsed.TotalDays < purchaseCooldownDays)
            {
                return false;
            }
        }

        var availableDate = PlayerSingleton.Get<SeenFlags>().LastSeen("AdAvailabilityDate");
        if (availableDate != -1 && DateTime.UtcNow < new DateTime(availableDate, DateTimeKind.Utc))
        {
            return false;
        }

        // Counts rounds since Initialize; includeCurrent false adds one for the round about to
        // start. Example: baseline 10, total 16 and includeCurrent false give 7, and with
        // frequency 3, 7 % 3 = 1 means no ad, while includeCurrent true gives 6 and an ad.
        var roundsElapsed = PlayerSingleton.Get<PlayerProgression>().TotalRoundsStarted - initialRoundStarts + (includeCurrent ? 0 : 1);
        InterstitialRoundFrequency = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("InterstitialAds.RoundFrequency", InterstitialRoundFrequency);

        // Zero disables interstitials and keeps the modulo below from dividing by zero.
        if (InterstitialRoundFrequency == 0)
        {
            return false;
        }

        return (roundsElapsed % InterstitialRoundFrequency == 0);
    }

    private void OnMediationNetworkInitialized(object sender, EventArgs e)
    {
        (sender as MediationNetwork).Initialized -= OnMediationNetworkInitialized;

        // Each network is unhooked after its first report so it counts once; only the report that
        // brings the count to the array length starts interstitials.
        if (++initializedMediationNetworksCount == mediationNetworks.Length)
        {
            InitializeInterstitials();
            Initialized(this, EventArgs.Empty);
        }
    }

    private void InitializeInterstitials()
    {
        // One state per serialized placement, each sharing the request builder and retry delay;
        // Create tries to load its first ad at once.
        foreach (var placement in adUnits.Interstitials)
        {
            var interstitialState = new InterstitialState
            {
                Placement = placement,
                CreateAdRequest = CreateAdRequest,
                FailedRetrySeconds = failedRetrySeconds
            };
            interstitialState.Clicked += OnInterstitialClicked;
            interstitialState.Closed += OnInterstitialClosed;
            interstitialState.Create();
            interstitialStates.Add(interstitialState);
        }
    }

    private void FitBanner()
    {
        // Density is relative to 160 dpi and never below 1, so a device reporting 0 dpi is treated
        // as 160.
        var dpi = Math.Max(Screen.dpi, 160);
        var density = dpi / 160f;
        var screenHeightDp = Screen.height / density;

        // Banner height in pixels is 32, 50 or 90 dp by screen height in dp. Example: 1920 px tall
        // at 480 dpi gives density 3 and 640 dp, so 50 dp, which is 150 px.
        var bannerHeight = density * (screenHeightDp < 400 ? 32 : screenHeightDp < 720 ? 50 : 90);

        // Grows the orthographic size so the original view fits into the pixels above the banner.
        // Continuing the example with camera height 1920 and original size 5: 5 / (1770 / 1920) ≈
        // 5.42.
        gameCamera.orthographicSize = originalOrthoSize / ((cameraHeight - bannerHeight) / cameraHeight);

        // Lowers the camera by the size increase, so the top edge of the view stays where it was
        // and all extra space opens at the bottom.
        gameCamera.transform.SetY(originalCameraPosition.y - (gameCamera.orthographicSize - originalOrthoSize));

        var currentScale = bannerVeil.localScale;
        // Orthographic size is half the view height, so the extra world height is twice the
        // increase. The veil is scaled to that and centered half its height above the new bottom
        // edge, covering the strip behind the banner.
        currentScale.y = (gameCamera.orthographicSize - originalOrthoSize) * 2;
        bannerVeil.localScale = currentScale;
        bannerVeil.SetY(gameCamera.transform.position.y - (gameCamera.orthographicSize - bannerVeil.localScale.y / 2));
    }

    private void UnfitBanner()
    {
        // Restores the camera values saved in Initialize and collapses the veil to zero height.
        gameCamera.orthographicSize = originalOrthoSize;
        gameCamera.transform.SetY(originalCameraPosition.y);

        var currentScale = bannerVeil.localScale;
        currentScale.y = 0;
        bannerVeil.localScale = currentScale;

        // reposition anything that references its camera position
        var positionControllers = FindObjectsOfType<ScreenSizeController>();
        foreach (var controller in positionControllers)
        {
            controller.Reposition();
        }
    }

    private AdRequest CreateAdRequest()
    {
        AdRequest.Builder builder = new AdRequest.Builder();

        // The "SIMULATOR" test device is added on every request, whatever testDevicesEnabled says.
        builder.AddTestDevice("SIMULATOR");

        if (testDevicesEnabled)
        {
            foreach (var testDevice in testDevices)
            {
                builder.AddTestDevice(testDevice);
            }
        }

        foreach (var keyword in keywords)
        {
            builder.AddKeyword(keyword);
        }

        var age = PlayerSingleton.Get<Identity>().Age;

        // A negative age is skipped, so the request carries no age data.
        if (age >= 0)
        {
            // Ages of 100 or more are replaced with 22 before use.
            if (age >= 100)
            {
                age = 22;
            }

            if (age < 13)
            {
                builder.TagForChildDirectedTreatment(true);
            }

            // The birthday is age years and one more day back. Example: age 12 sets child-directed
            // treatment and a birthday 12 years and a day before now.
            builder.SetBirthday(DateTime.Now.AddYears(-1 * age).AddDays(-1));
        }

        return builder.Build();
    }

    private void OnInterstitialClosed(object sender, EventArgs e)
    {
        InterstitialClosed(this, EventArgs.Empty);
    }

    private void OnInterstitialClicked(object sender, EventArgs e)
    {
        InterstitialClicked(this, EventArgs.Empty);
        InterstitialClosed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Banner SDK handlers only set flags; Update logs or retries on the next frame.
    /// </summary>
    private void OnBannerLoaded(object sender, EventArgs e)
    {
        AdjustAnalytics.Instance.SendEvent("banner_loaded");
        bannerLoaded = true;
    }

    private void OnBannerFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        retryBannerAdLoad = true;
    }


    private void OnBannerClicked(object sender, EventArgs e)
    {
        bannerClicked = true;
    }

    private IEnumerator DelayedCreateBanner(float delay)
    {
        yield return new WaitForSeconds(delay);
        CreateBanner();
    }

    /// <summary>
    /// Drains callback flags once per frame: interstitial states first, then banner retry, click
    /// and load.
    /// </summary>
    private void Update()
    {
        foreach (var interstitial in interstitialStates)
        {
            interstitial.Update(this);
        }

        if (retryBannerAdLoad)
        {
            retryBannerAdLoad = false;
            // Started by name so DestroyBanner can stop a pending retry with
            // StopCoroutine("DelayedCreateBanner").
            StartCoroutine("DelayedCreateBanner", failedRetrySeconds);
        }

        if (bannerClicked)
        {
            bannerClicked = false;
            DralaNia.Count("ad_click", "google_ad", "banner_ad", "-", DralaNia.AutoStandardLevelFields.AddInl("ad_source", "google_ad").AddInl("ad_type", "banner_ad"));
        }

        if (bannerLoaded)
        {
            bannerLoaded = false;
            DralaNia.Count("ad_display", "google_ad", "banner_ad", "0", DralaNia.AutoStandardLevelFields.AddInl("ad_source", "google_ad").AddInl("ad_type", "banner_ad").AddInl("length", 0).AddInl("reward_type", "-").AddInl("reward_amount", 0));
        }
    }

    /// <summary>
    /// Empty default delegates allow raising without null checks.
    /// </summary>
    public event EventHandler Initialized = delegate { };
    public event EventHandler InterstitialClicked = delegate { };
    public event EventHandler InterstitialClosed = delegate { };

    public static AdMobController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Set by Initialize; the last instance initialized wins.
    /// </summary>
    private static AdMobController instance;

    private BannerView banner;
    private InterstitialAd interstitial;

    private int initializedMediationNetworksCount;
    private float originalOrthoSize;
    private Vector3 originalCameraPosition;
    private float cameraHeight;
    private bool interstitialClicked;
    private bool interstitialClosed;
    private bool retryBannerAdLoad;
    private bool retryInterstitialAdLoad;
    private int initialRoundStarts;
    private bool bannerClicked;
    private bool bannerLoaded;
}
