/*
 * Startup runs the game's launch sequence. Start initializes persistence and loads the splash
 * scene additively. When the state switch reports that the splash scene has transitioned in, it
 * sends player stats with a remote config request and starts game services and AdMob. The config
 * response, whether it succeeded or failed, fills the runtime configuration, starts the remaining
 * services and begins loading the other scenes. Four flags are set by separate callbacks, and each
 * callback calls TryComplete, which proceeds only once all four are set; it then fixes up round
 * counters and tutorial state for players without a saved game and raises StartupComplete.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using ZenteNix.Unity.SSAPI;
using ZenteNix.GameServices;
using System.Linq;

public class Startup : MonoBehaviour
{
	public string SplashScene;
	public GamePersistence Persistence;
    public GameStateSwitch StateSwitch;
	public AdditiveSceneLoader SceneLoader;
    public ClientStore Store;
    public DailyQuests DailyQuests;
    public GA_SystemTracker GASystemTrackerPrefab;
    public GoogleAnalyticsV4 GoogleAnalyticsPrefab;
    public AdMobController AdMob;
    public SwrveInitializer Swrve;
    public SupersonicInitializer SupersonicInit;
    public FacebookInitializer Facebook;
    public PellaNoAnalyticsPlugin GHAnalytics;
    public AdjustInitializer AdjustInit;
    public NotificationManager Notifications;
    /// <summary>
    /// Keys listed here are never copied from the server config into RuntimeConfiguration. The
    /// array must be non-null by the time a config response arrives, because Contains is called on
    /// it for every key.
    /// </summary>
    public string[] ConfigIgnores;

    /// <summary>
    /// TryComplete does nothing while this is null, so if it is attached only after the last of the
    /// four callbacks has run, startup stays incomplete.
    /// </summary>
    public System.Action StartupComplete { get; set; }
    public bool IsStartupComplete { get; private set; }

    /// <summary>
    /// These four flags are only ever set to true, never reset, and TryComplete requires all of
    /// them.
    /// </summary>
    private bool scenesLoaded;
    private bool fetchedConfig;
    private bool initializedGameServices;
    private bool initializedAdMob;

    void Awake()
    {
        IsStartupComplete = false;
    }

	void Start ()
	{
		if (Persistence != null)
		{
			Persistence.Initialize();
		}

        // If SplashScene is empty or StateSwitch is missing, nothing else starts, so no completion
        // flag is ever set and StartupComplete never fires.
        if (!string.IsNullOrEmpty(SplashScene) && StateSwitch != null)
        {
            // The handler is attached before the load so it is already in place when the
            // transition event is raised.
            StateSwitch.ScreenTransitionInFinished += OnScreenTransitionInFinished;
            SceneManager.LoadScene(SplashScene, LoadSceneMode.Additive);
        }
		
	}

    void OnScreenTransitionInFinished(GameObject scene)
    {
        // Transitions for other scenes are ignored. The handler unsubscribes only here, so the
        // config request and service startup run once.
        if (scene.name == SplashScene)
        {
            StateSwitch.ScreenTransitionInFinished -= OnScreenTransitionInFinished;

            PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();

            Dictionary<string, object> extraValues = new Dictionary<string, object>();
            extraValues["Version"] = CurrentBundleVersion.version;
            extraValues["OS"] = SystemInfo.operatingSystem;
            extraValues["InstallDate"] = PlayerSingleton.Get<PlayerStatistics>().InstallDateUnix.ToString();
            extraValues["StarCount"] = progression.GetTotalNumCompletedLevels();
            extraValues["CoinCount"] = PlayerSingleton.Get<CoinPurse>().Coins;
            extraValues["RoundsPlayed"] = progression.TotalRoundsStarted;
            extraValues["RoundsWon"] = progression.TotalRoundsWon;
            extraValues["NumPurchasedDeckPacks"] = progression.NumPurchasedDeckPacks;
            // FBID is always sent as an empty string.
            extraValues["FBID"] = string.Empty;
            extraValues["DeviceId"] = PlayerSingleton.Get<Identity>().DeviceId;

            // The config request, game services and AdMob are started together, and their
            // callbacks may come back in any order, which is why each one sets its own flag.
            SSAPI.GetConfig(OnGetConfigResponse, extraValues);
            
            //Game Services
            InitializeGameServices();

            // AdMob
            AdMob.Initialized += OnAdMobInitialized;
            // The Initialized handler is attached before Initialize so it is in place even if the
            // event is raised during the call.
            AdMob.Initialize();
		}
	    
	}

	void OnAllScenesLoaded()
	{
		scenesLoaded = true;
		TryComplete();
	}

	void OnGetConfigResponse(GetConfigRequest.Result result)
	{
		if(result.Success)
		{
            RuntimeConfiguration runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
            // On success, old values are cleared first, so keys missing from the new response are
            // dropped. On failure, the existing values are left untouched.
            runtimeConfig.RemoveAllValues();
            foreach (var kvp in result.values)
            {
                if (!ConfigIgnores.Contains(kvp.Key))
                {
                    runtimeConfig.SetValue(kvp.Key, kvp.Value);
                }
            }
		}
		else
		{
			Debug.Log("Couldn't fetch config: " + result.Error);
		}

        // These run whether or not the fetch succeeded, so they see either the fresh config or the
        // previous values.
        InitializeNotifications();
        InitializeStore();
        InitializeDailyQuests();
        InitializeSwrve();
        InitializeSupersonic();
        InitializeFacebook();
        InitializeGoogleAnalytics();
		InitializeGHAnalytics ();      
        InitializeAdjust();
		// This coroutine, not the response itself, sets fetchedConfig.
		StartCoroutine (InitializeGameAnalytics ());

        // The handler is attached before LoadScenes so the completion event is caught.
        SceneLoader.AllSceneseLoaded += OnAllScenesLoaded;
		SceneLoader.LoadScenes();
	}
    void InitializeNotifications()
    {
        if (Notifications != null)
        {
            Notifications.Initialize();
        }
    }
    void InitializeStore()
    {
        if (Store != null)
        {
            Store.Initialize();
        }
    }
    void InitializeDailyQuests()
    {
        if (DailyQuests != null)
        {
            DailyQuests.Initialize();
        }
    }
    void InitializeSwrve()
    {
        if (Swrve != null)
        {
            Swrve.Initialize();
        }
    }

    void InitializeSupersonic()
    {
        if (SupersonicInit != null)
        {
            SupersonicInit.Initialize();
        }
    }
    void InitializeFacebook()
    {
        if (Facebook != null)
        {
            Facebook.Initialize();
        }
    }
    void InitializeGoogleAnalytics()
    {
        if (GoogleAnalyticsPrefab != null)
        {
            // The version is written onto the prefab before it is instantiated, so the child copy
            // carries it.
            GoogleAnalyticsPrefab.bundleVersion = CurrentBundleVersion.version;
            GoogleAnalyticsV4 googleAnalytics = GameObjectUtils.InstantiateChild(GoogleAnalyticsPrefab);
            googleAnalytics.SetUserIDOverride(PlayerSingleton.Get<Identity>().InstallId);
            googleAnalytics.StartSession();
        }
    }

    void InitializeGHAnalytics()
    {
        // Unlike the other initializers, there is no null check here, and GHAnalytics is passed
        // through as it is.
        DralaNia.Initialize(GHAnalytics);
    }

    void InitializeAdjust()
    {
        if(AdjustInit != null)
        {
            AdjustInit.Initialize();
        }
    }

	/// <summary>
	/// If a tracker prefab is assigned, it is set up and then one frame is yielded. In every case
	/// the routine ends by setting fetchedConfig, which marks the end of the config-response chain.
	/// </summary>
	IEnumerator InitializeGameAnalytics()
    {
        if (GASystemTrackerPrefab != null)
        {
            GA_SystemTracker gaSystem = GameObjectUtils.InstantiateChild(GASystemTrackerPrefab);
            GA.SettingsGA.SetCustomUserID(PlayerSingleton.Get<Identity>().InstallId);
            GA.SettingsGA.Build = CurrentBundleVersion.version;
            GA.SettingsGA.SetCustomArea(Experiments.GetVariantsSummary());
            yield return 0;
        }

        fetchedConfig = true;
        TryComplete();
	}

    void InitializeGameServices()
    {
        // Where reinitialization is supported, skip sign-in if it has been suppressed on an earlier launch
        bool suppressScreens = PlayerSingleton.Get<GenericDataStore>().GetBool(GameServices.SUPPRESS_LOGIN_DATA_KEY, false);
        // Initialization is attempted unless the platform supports reinitialization and
        // suppression was stored. For example, reinitialization supported with suppression stored
        // skips straight to the done flag, while no reinitialization support always initializes.
        if (!GameServices.Instance.SupportsReinitialization || !suppressScreens)
        {
            GameServices.Instance.Initialized += OnGameServicesInitialized;
            GameServices.Instance.Initialize();
        }
        else
        {
            initializedGameServices = true;
            TryComplete();
        }
    }

    void OnGameServicesInitialized(object sender, System.EventArgs e)
    {
        GameServices services = sender as GameServices;
        if (services != null)
        {
            // The handler removes itself so a later Initialized event does not run this logic
            // again.
            services.Initialized -= OnGameServicesInitialized;
        }

        GameServicesInitializedEventArgs args = e as GameServicesInitializedEventArgs;
        if (args != null)
        {
            if (!args.Succeeded)
            {
                Debug.LogWarning("Failed to initialize game services: " + args.Error);
                // A failed sign-in stores the suppression flag only on platforms that support
                // reinitialization.
                if (GameServices.Instance.SupportsReinitialization)
                {
                    //suppress the auth screens on future launches as permissions likely denied
                    PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY, true);
                }
            }
            else if (GameServices.Instance.SupportsReinitialization)
            {
                // Watching for sign-out starts only after a successful initialization on
                // reinitialization-capable platforms.
                StartCoroutine(WatchForGameServicesSignOut());
            }
        }

        // The flag is set on both success and failure, so a failed sign-in does not block startup.
        initializedGameServices = true;
        TryComplete();
    }

    void OnAdMobInitialized(object sender, System.EventArgs e)
    {
        AdMobController adMob = sender as AdMobController;
        if (adMob != null)
        {
            adMob.Initialized -= OnAdMobInitialized;
        }

        initializedAdMob = true;
        TryComplete();
    }

    void TryComplete()
    {
        // All four flags and an attached StartupComplete handler are required. This method can be
        // called many times and acts once all of them hold.
        if (scenesLoaded && fetchedConfig && initializedGameServices && initializedAdMob && (StartupComplete != null))
        {
            // The login outcome is recorded from Ready at completion time, not from the event
            // arguments.
            Stats.Count("game_services", "login_attempt", GameServices.Instance.Ready ? "success" : "fail");
            PersistentGameState gameState = PlayerSingleton.Instance.GetComponent<PersistentGameState>();
            // Have we resumed a saved game?
            gameState.HasLoadedState = (gameState.CurrentState != null);
            if (!gameState.HasLoadedState)
            {
                //--Analytics: set up initial funnel tracking state
                PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
                int numCompletedLevels = progression.GetTotalNumCompletedLevels();
                int roundsStarted = progression.TotalRoundsStarted;
                // Counters are raised to at least the completed-level count. For example, 5
                // completed levels with 3 rounds started adds 2, so rounds started becomes 5;
                // rounds won is handled the same way.
                if (roundsStarted < numCompletedLevels)
                {
                    progression.TotalRoundsStarted += (numCompletedLevels - roundsStarted);	//ensure we never fall behind by counting from campaign progress
                    progression.MarkDirty();
                }
                int roundsWon = progression.TotalRoundsWon;
                if (roundsWon < numCompletedLevels)
                {
                    progression.TotalRoundsWon += (numCompletedLevels - roundsWon);	//ensure we never fall behind by counting from campaign progress
                    progression.MarkDirty();
                }

                // Game hasn't been started - make sure FTUE currentState is valid.
                FTUE ftue = PlayerSingleton.Instance.GetComponent<FTUE>();
                // Only set up initial state on very first start - otherwise attempts to FTUE are reset to first spin.  
                // Also, only set first FTUE state if FTUE is active - otherwise first spin is repeated when feature is toggled.
                if (numCompletedLevels == 0)
                {
                    // The first play state is only set up when the FirstSpin step is ready and a
                    // template state exists.
                    if (ftue.StepIsReady(FTUEStep.FirstSpin) && ftue.FirstPlayState != null)
                    {
                        RuntimeConfiguration runtimeConfiguration = PlayerSingleton.Get<RuntimeConfiguration>();
                        // -1 means the key is absent. Otherwise the coins are moved to exactly the
                        // server value by applying the difference; for example, 250 from the
                        // server and 100 held gives +150.
                        int serverCoins = runtimeConfiguration.GetIntValue("StartingCoins", -1);
                        if (serverCoins != -1)
                        {
                            CoinPurse coinPurse = PlayerSingleton.Get<CoinPurse>();
                            coinPurse.ModifyModelCoins(serverCoins - coinPurse.Coins, updateView: true);
                        }

                        // A clone is stored, not the shared FirstPlayState object itself.
                        gameState.CurrentState = ftue.FirstPlayState.GetClone();
                    }
                }
                else if (numCompletedLevels > 0)
                {
                    // The thresholds add up. For example, 2 completed levels mark the three
                    // first-play steps and the three joker and quit steps, while 4 or more also
                    // mark PaidSpinsIntro.
                    ftue.MarkAsComplete(FTUEStep.FirstSpin, markDependencies: true);
                    ftue.MarkAsComplete(FTUEStep.FirstMatches, markDependencies: true);
                    ftue.MarkAsComplete(FTUEStep.FirstNaturalSpin, markDependencies: true);
                }
                if (numCompletedLevels > 1)
                {
                    ftue.MarkAsComplete(FTUEStep.JokerPlacement, markDependencies: true);
                    ftue.MarkAsComplete(FTUEStep.JokerIntro, markDependencies: true);
                    ftue.MarkAsComplete(FTUEStep.NoQuit, markDependencies: true);
                }
                if (numCompletedLevels > 3)
                {
                    ftue.MarkAsComplete(FTUEStep.PaidSpinsIntro, markDependencies: true);
                }
            }

            // The flag is set before the event is raised so handlers already see IsStartupComplete
            // as true.
            IsStartupComplete = true;
            StartupComplete();
        }
    }

    IEnumerator WatchForGameServicesSignOut()
    {
        // This starts as true because it only runs after a successful sign-in, so if Ready is
        // false at the first one-second check, that counts as a sign-out.
        bool servicesReady = true;
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
            bool wasReady = servicesReady;
            servicesReady = GameServices.Instance.Ready;
            // Only a change from ready to not ready writes the suppression flag. The loop has no
            // exit and runs for as long as Unity keeps the coroutine going.
            if (wasReady && !servicesReady)
            {
                //user signed out, so suppress the sign-in screens on future launches
                PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY, true);
            }
        }
    }
}
