using ZenteNix.Localization;
using UnityEngine;

/// <summary>
/// Controller for the Next Win banner.
/// </summary>
public class PostWinW2EBannerController : PaidSpinsBannerController
{
	public TextLocalizer CardCountText;
	public BoardManager Board;


	/// <inheritdoc />
	public override void ShowBanner()
	{
		// Unlike the base banner's text, CardCountText and Board are assumed to be assigned; a
		// missing one throws here.
		CardCountText.SetReplacements(Board.NumUnusedCards);

		base.ShowBanner();
	}


	/// <inheritdoc />
	protected override int GetSpinCount()
	{
		// This banner offers the watch-to-earn pack size instead of the paid pack size.
		return SpinCostConfig.W2ESpinPackSize;
	}
}
