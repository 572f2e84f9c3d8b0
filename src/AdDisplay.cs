/*
 * Tries to show the AdMob interstitial for one placement, covering the screen with an optional
 * veil during the attempt and freezing game time while the ad is up. DisplayAd either hooks the
 * controller's click and close events or, when nothing could be shown, reports failure at once.
 * The close handler restores time and reports success, so AdDisplayed fires only after the ad has
 * been dismissed. Both outcomes hide the veil, count analytics and raise one of the two callbacks.
 */
using System;
using System.Linq;
using UnityEngine;

public class AdDisplay : MonoBehaviour
{
    public GameObject Veil;
    public Action AdDisplayed { get; set; }
    public Action AdNotDisplayed { get; set; }
    public string placementName = "main";
    public string StatName = "interstitial";

    /// <summary>
    /// Time scale seen just before the ad paused the game; closing the ad writes it back.
    /// </summary>
    private float originalTimeScale = 1;

    public void DisplayAd()
    {
        if (Veil != null)
        {
            Veil.SetActive(true);
        }

        if (AdMobController.Instance != null && AdMobController.Instance.ShowInterstitial(placementName))
        {
            AdjustAnalytics.Instance.SendEvent("interstitial_start");
            AdMobController.Instance.InterstitialClicked += OnInterstitialClicked;
            AdMobController.Instance.InterstitialClosed += OnInterstitialClosed;
            originalTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
        else
        {
            OnInterstitialNotShown();
        }
    }

    private void OnInterstitialShown()
    {
        if (Veil != null)
        {
            Veil.SetActive(false);
        }

        Stats.Count(CommonTaxonomy.ADS, StatName, "attempt_show_available", "admob");
        DralaNia.Count(StatName + "_shown");
        SwrveManager.Count(StatName + "_shown");

        AdjustAnalytics.Instance.SendEvent("interstitial");
        AdjustAnalytics.Instance.SendEvent("interstitial_complete");

        if (AdDisplayed != null)
        {
            AdDisplayed();
        }
    }

    private void OnInterstitialNotShown()
    {
        if (Veil != null)
        {
            Veil.SetActive(false);
        }

        Stats.Count(CommonTaxonomy.ADS, StatName, "attempt_show_unavailable", "admob");
        DralaNia.Count(StatName + "_unavailable");
        SwrveManager.Count(StatName + "_unavailable");

        if (AdNotDisplayed != null)
        {
            AdNotDisplayed();
        }
    }

    private void OnInterstitialClicked(object sender, EventArgs e)
    {
        Stats.Count(CommonTaxonomy.ADS, StatName, "click", "admob");
    }

    private void OnInterstitialClosed(object sender, EventArgs e)
    {
        // Handlers are removed on each close, so repeated DisplayAd calls don't stack duplicate
        // subscriptions.
        AdMobController.Instance.InterstitialClicked -= OnInterstitialClicked;
        AdMobController.Instance.InterstitialClosed -= OnInterstitialClosed;

        Time.timeScale = originalTimeScale;
        OnInterstitialShown();
    }
}
