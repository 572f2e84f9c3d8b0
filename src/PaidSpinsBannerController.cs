using ZenteNix.Localization;
using UnityEngine;

/// <summary>
/// Controller for the banner shown when the player is out of spins.
/// </summary>
public class PaidSpinsBannerController : BannerController
{
	public TextLocalizer SpinCountText;
	public SpinCostConfigVO SpinCostConfig;


	/// <inheritdoc />
	public override void ShowBanner()
	{
		// SpinCountText is optional, so a banner without it still shows and only the count
		// substitution is skipped.
		if (SpinCountText != null)
		{
			// The count comes from the virtual GetSpinCount, so subclasses change the number shown
			// without overriding this method.
			SpinCountText.SetReplacements(GetSpinCount());
		}

		base.ShowBanner();
	}


	/// <summary>
	/// Returns the number of spins to be granted for this banner.
	/// </summary>
	/// <returns>
	/// The number of spins to be granted for this banner.
	/// </returns>
	protected virtual int GetSpinCount()
	{
		return SpinCostConfig.SpinPackSize;
	}
}
