/*
 * Shows a banner that offers a rewarded ad. Showing it attaches the button handlers and fills the
 * texts with the unused card count and the W2E spin pack size, and hiding it detaches the button
 * handlers. A click on the W2E button checks whether an ad is available at W2ELocation, attaches
 * the ad-manager handlers and shows the ad. A successful display dispatches primary completion,
 * while no available ad, a failed or unrecognised display, or the close button dispatches
 * secondary completion.
 */
using ZenteNix.Localization;
using UnityEngine.UI;

/// <summary>
/// Controller for the banner that encourages the players to watch ads to gain coins.
/// </summary>
public class W2EBannerController : BannerController
{
	public SpinCostConfigVO SpinCostConfig;
	public BoardManager Board;
	public string W2ELocation;
	public Button W2EButton;
	public Button CloseButton;
	public TextLocalizer CardCountText;
	public TextLocalizer SpinsText;


	/// <inheritdoc />
	public override void ShowBanner()
	{
		// ShowBanner and HideBanner must be called in pairs, because each ShowBanner adds one more
		// handler to each button.
		if (W2EButton != null) W2EButton.ButtonClicked += OnW2EButtonClicked;
		if (CloseButton != null) CloseButton.ButtonClicked += OnCloseButtonClicked;

		if (CardCountText != null && Board != null)
		{
			CardCountText.SetReplacements(Board.NumUnusedCards);
		}

		if (SpinsText != null)
		{
			// This is the same pack size that is later reported as reward_amount when the ad
			// display is logged.
			SpinsText.SetReplacements(SpinCostConfig.W2ESpinPackSize);
		}

		base.ShowBanner();
	}


	/// <inheritdoc />
	public override void HideBanner()
	{
		if (W2EButton != null) W2EButton.ButtonClicked -= OnW2EButtonClicked;
		if (CloseButton != null) CloseButton.ButtonClicked -= OnCloseButtonClicked;

		base.HideBanner();
	}


	private void OnW2EButtonClicked()
	{
		string network;
		if (IncentivizedAdManager.Instance.IsAdAvailable(W2ELocation, out network))
		{
			Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, "clicked", network);

			// These handlers are detached when AdDisplayed fires with an IncentivizedAdManager as the
			// sender; removing them first keeps a second click from attaching them twice.
			IncentivizedAdManager.Instance.AdClicked -= OnClickedRewardVideo;
			IncentivizedAdManager.Instance.AdDisplayed -= OnCompletedRewardVideo;
			IncentivizedAdManager.Instance.AdClicked += OnClickedRewardVideo;
			IncentivizedAdManager.Instance.AdDisplayed += OnCompletedRewardVideo;

			IncentivizedAdManager.Instance.ShowAd(W2ELocation);
		}
		else
		{
			W2EFailed();
		}
	}


	private void OnClickedRewardVideo(object sender, System.EventArgs e)
	{
		var adDisplay = e as IncentivizedAdManager.AdClickedEventArgs;
		if (adDisplay != null)
		{
			DralaNia.Count(
				"ad_click",
				adDisplay.Network,
				"reward_ad",
				"-",
				DralaNia.StandardLevelFields
					.AddInl("ad_source", adDisplay.Network)
					.AddInl("ad_type", "reward_ad"));
		}
	}


	private void OnCompletedRewardVideo(object sender, System.EventArgs e)
	{
		var manager = sender as IncentivizedAdManager;
		if (manager != null)
		{
			// If the sender is not an IncentivizedAdManager, both handlers stay attached.
			manager.AdClicked -= OnClickedRewardVideo;
			manager.AdDisplayed -= OnCompletedRewardVideo;
		}

		var adDisplay = e as IncentivizedAdManager.AdDisplayedEventArgs;
		if (adDisplay != null)
		{
			Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, adDisplay.Success ? "success" : "failure", adDisplay.Network);

			// The cast truncates toward zero, so a duration of 2.9 seconds is reported as 2.
			var lengthSeconds = (int)adDisplay.Duration.TotalSeconds;
			DralaNia.Count(
				"ad_display",
				adDisplay.Network,
				"reward_ad",
				lengthSeconds.ToString(),
				DralaNia.StandardLevelFields
					.AddInl("ad_source", adDisplay.Network)
					.AddInl("ad_type", "reward_ad")
					.AddInl("length", lengthSeconds)
					.AddInl("reward_type", "spins")
					.AddInl("reward_amount", SpinCostConfig.W2ESpinPackSize));

			if (adDisplay.Success)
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
			// Event args of any other type count as a failed view, and no stats are recorded for
			// it.
			W2EFailed();
		}
	}


	private void W2ESucceeded()
	{
		DispatchPrimaryCompleted();
	}


	private void W2EFailed()
	{
		DispatchSecondaryCompleted();
	}


	/// <summary>
	/// Closing dispatches the same secondary outcome as a failed ad, so listeners cannot tell the
	/// two apart.
	/// </summary>
	private void OnCloseButtonClicked()
	{
		DispatchSecondaryCompleted();
	}
}
