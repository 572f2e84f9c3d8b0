/*
 * Holds a screen transition until a start-of-round interstitial has either shown and closed or
 * failed to show. BeginBlocking decides whether an ad is due and starts it. FinishedBlocking stays
 * false until one of the AdDisplay callbacks clears shouldShowAd. On the first ad shown and every
 * third after, it also shows a thanks banner that the next spin click hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdOnRestart : MonoBehaviour, ITransitionBlocker
{
    public GameStateManager GameStateManager;
    public Button[] ActivatingButtons;
    public AdDisplay AdDisplay;
    public BannerManager BannerManager;
    public BannerController ThanksBanner;
    public SpinButtonController SpinButtonController;
    public ScreenTransition ScreenTransition;
    public GameObject LoadingSpinner;
    public bool Enabled = true;

    private bool shouldShowAd;
    private int displayedAdsThisSession;

    public bool FinishedBlocking
    {
        get
        {
            return !shouldShowAd;
        }
    }

    public void BeginBlocking()
    {
        shouldShowAd = ShouldDisplayThisRound();

        if (shouldShowAd && AdDisplay != null)
        {
            if (LoadingSpinner != null)
            {
                LoadingSpinner.SetActive(true);
            }

            AdDisplay.AdDisplayed += OnAdDisplayed;
            AdDisplay.AdNotDisplayed += OnAdNotDisplayed;
            AdDisplay.DisplayAd();
        }
        else
        {
            shouldShowAd = false;
        }
    }

    private void Awake()
    {
        if (ScreenTransition != null)
        {
            // Registered for the Pre and In phases of any transition; OnDestroy unregisters with
            // the same arguments.
            ScreenTransition.RegisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Pre | ScreenTransition.BlockerPhase.In, "Any");
        }
    }

    private void OnDestroy()
    {
        if (ScreenTransition != null)
        {
            ScreenTransition.UnregisterTransitionBlocker(this, ScreenTransition.BlockerPhase.Pre | ScreenTransition.BlockerPhase.In, "Any");
        }

        if (SpinButtonController != null)
        {
            SpinButtonController.SpinClicked -= OnSpinClicked;
        }
    }

    private void OnAdDisplayed()
    {
        if (LoadingSpinner != null)
        {
            LoadingSpinner.SetActive(false);
        }
        AdDisplay.AdDisplayed -= OnAdDisplayed;
        AdDisplay.AdNotDisplayed -= OnAdNotDisplayed;

        shouldShowAd = false;

        // The counter is read before it is incremented, so values 0, 3 and 6 show the banner: the
        // first, fourth and seventh ads.
        if (displayedAdsThisSession % 3 == 0)
        {
            BannerManager.ShowBanner(ThanksBanner);

            if (SpinButtonController != null)
            {
                // Removing before adding keeps a single subscription when the banner is shown
                // again before a spin.
                SpinButtonController.SpinClicked -= OnSpinClicked;
                SpinButtonController.SpinClicked += OnSpinClicked;
            }
        }

        displayedAdsThisSession++;
    }

    private void OnAdNotDisplayed()
    {
        if (LoadingSpinner != null)
        {
            LoadingSpinner.SetActive(false);
        }
        AdDisplay.AdDisplayed -= OnAdDisplayed;
        AdDisplay.AdNotDisplayed -= OnAdNotDisplayed;

        shouldShowAd = false;
    }

    private bool ShouldDisplayThisRound()
    {
        // No ad on a round resumed from saved state; includeCurrent true counts the round already
        // started.
        return Enabled && !PlayerSingleton.Instance.GetComponent<PersistentGameState>().HasLoadedState && AdMobController.Instance.ShouldDisplayInterstitial(true);
    }

    private void OnSpinClicked()
    {
        SpinButtonController.SpinClicked -= OnSpinClicked;
        BannerManager.HideBanner(ThanksBanner);
    }
}
