
/// <summary>
/// A banner offering to cash out or keep playing, showing the largest pot the board can still pay;
/// Cash Out completes the primary path, Continue and Close the secondary.
/// </summary>
public class CashOutBannerController : BannerController
{
	public Button ContinueButton;
	public Button CashOutButton;
	public Button CloseButton;

	public ZenteNix.Localization.TextLocalizer MaxPotText;
	public GameStateManager GameStateManager;

	public bool IncludeCurrentCoins;
	public bool IncludePatternBonus;
	public int CoinMultiplier = 1;

	public override void ShowBanner()
	{
		// Subscribed on each show and removed again in HideBanner.
		ContinueButton.ButtonClicked += OnContinueClicked;
		CloseButton.ButtonClicked += OnContinueClicked;
		CashOutButton.ButtonClicked += OnCashOutButtonClicked;

		if (MaxPotText != null)
		{
			PayoutTable table = GameStateManager.board.Config.Payouts;
			int boardPayout = PayoutMaximizer.Maximize(GameStateManager.State.BoardState.BoardCards, table).Payout;
			int adjustedBoardPayout = boardPayout * CoinMultiplier;
			// E.g. payout 40 times multiplier 2 is 80, plus BoardClearAmount 100, plus 50 pattern
			// bonus and 30 coins when both flags are set, gives 260.
			int totalPayout = adjustedBoardPayout + table.BoardClearAmount + (IncludePatternBonus ? table.PatternClearAmount : 0) + (IncludeCurrentCoins ? GameStateManager.State.Coins : 0);

			MaxPotText.SetReplacements(totalPayout);
		}
		
		base.ShowBanner();
	}

	public override void HideBanner()
	{
		ContinueButton.ButtonClicked -= OnContinueClicked;
		CloseButton.ButtonClicked -= OnContinueClicked;
		CashOutButton.ButtonClicked -= OnCashOutButtonClicked;
		
		base.HideBanner();
	}

	#region event handlers
	
	private void OnContinueClicked()
	{
		DispatchSecondaryCompleted();
	}
	
	private void OnCashOutButtonClicked()
	{
		DispatchPrimaryCompleted();
	}
	
	#endregion
}
