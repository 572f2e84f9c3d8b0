using UnityEngine;
using System;

public class W2EButtonContainer : SpinButtonContainer
{
  // Container housing buttons that enable purchasing additional spins via various methods.

  // To add to scene:
  // 1. Tag with SortingSibling containing number 90
  // 2. Add a Button script (for the various buttons listed below) purchasing manager GameObject
  // 3. Connect: BannerManager -> BannerManager
  //             Banner -> Banner prefab
  //             ^ -> Button corresponding to self

  public BannerManager BannerManager;     // Manager that handles sub-UI logic.
  public BannerController Banner;         // Banner housing our buttons.

  public Button W2EButton;                // Button enabling user to watch video for spins.
  public Button CancelButton;             // Button enabling user to exit purchasing spins.

  public string W2ELocation;
  public SpinCostConfigVO SpinCostConfig;

  /// <summary>
  /// Showing or hiding this container also shows or hides its banner through the shared
  /// BannerManager.
  /// </summary>
  public override void OnBecomeActiveState()
  {
    BannerManager.ShowBanner(Banner);
  }

  public override void OnBecomeInactiveState()
  {
    BannerManager.HideBanner(Banner);
  }

  protected override void Initialize()
  {
    if (W2EButton != null)
    {
      W2EButton.ButtonClicked += OnW2EClicked;
    }

    if (CancelButton != null)
    {
      CancelButton.ButtonClicked += OnCancelClicked;
    }
    base.Initialize();
  }

  protected override void UpdateButtonsInteractivity()
  {
    if (W2EButton != null)
    {
      // Both buttons respond only while the container is both Interactive and Shown.
      W2EButton.hasInteractivity = Interactive && Shown;
    }

    if (CancelButton != null)
    {
      CancelButton.hasInteractivity = Interactive && Shown;
    }

    base.UpdateButtonsInteractivity();
  }

  private void OnW2EClicked()
  {
    string iadType;
    if (IncentivizedAdManager.Instance.IsAdAvailable(W2ELocation, out iadType))
    {
      // Tries to pull an RV here, check success elsewhere.
      Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, "clicked", iadType);

      // Removed first, so a second click does not add these handlers twice. They are removed in
      // OnCompletedRewardVideo, once AdDisplayed fires.
      IncentivizedAdManager.Instance.AdClicked -= OnClickedRewardVideo;
      IncentivizedAdManager.Instance.AdDisplayed -= OnCompletedRewardVideo;
      IncentivizedAdManager.Instance.AdClicked += OnClickedRewardVideo;
      IncentivizedAdManager.Instance.AdDisplayed += OnCompletedRewardVideo;
      IncentivizedAdManager.Instance.ShowAd(W2ELocation);
    }
    else
    {
      // With no ad available for this location, the click ends the same way as Cancel.
      W2EFailed();
    }
    
  }

  private void OnCancelClicked()
  {
    W2EFailed();
  }

  void OnClickedRewardVideo(object sender, EventArgs e)
  {
    IncentivizedAdManager.AdClickedEventArgs iAdClickedEventArgs = e as IncentivizedAdManager.AdClickedEventArgs;
    
    // Click events without AdClickedEventArgs are not logged.
    if (iAdClickedEventArgs != null)
    {
      DralaNia.Count(
          "ad_click",
          iAdClickedEventArgs.Network,
          "reward_ad", 
          "-", 
          DralaNia.StandardLevelFields
            .AddInl("ad_source", iAdClickedEventArgs.Network)
            .AddInl("ad_type", "reward_ad"));
    }
  }

  void OnCompletedRewardVideo(object sender, EventArgs e)
  {
    IncentivizedAdManager iad = sender as IncentivizedAdManager;

    if (iad != null)
    {
      iad.AdClicked -= OnClickedRewardVideo;
      iad.AdDisplayed -= OnCompletedRewardVideo;
    }

    IncentivizedAdManager.AdDisplayedEventArgs iAdDisplayedEventArgs = e as IncentivizedAdManager.AdDisplayedEventArgs;
    // Any other event args count as a failure, and no display stats are logged.
    if (iAdDisplayedEventArgs != null)
    {
      Stats.Count(
        CommonTaxonomy.ADS,
        CommonTaxonomy.W2E,
        W2ELocation,
        iAdDisplayedEventArgs.Success ? "success" : "failure",
        iAdDisplayedEventArgs.Network);

      // The duration is truncated to whole seconds, so 29.8 seconds logs as 29.
      int length = (int)iAdDisplayedEventArgs.Duration.TotalSeconds;

      DralaNia.Count("ad_display",
        iAdDisplayedEventArgs.Network,
        "reward_ad",
        length.ToString(),
        DralaNia.StandardLevelFields
          .AddInl("ad_source", iAdDisplayedEventArgs.Network)
          .AddInl("ad_type", "reward_ad")
          .AddInl("length", length)
          .AddInl("reward_type", "spins")
          .AddInl("reward_amount", SpinCostConfig.W2ESpinPackSize));

      // Only a successful display grants spins. A failed one ends the offer like Cancel.
      if (iAdDisplayedEventArgs.Success)
      {
        W2ESucceeded();
      }
      else
      {
        W2EFailed();
      }
    }
    else
    {
      W2EFailed();
    }
  }

}
