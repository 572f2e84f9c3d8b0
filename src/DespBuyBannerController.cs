/*
 * Offers a spin pack for purchase: on show it fades a mask over chosen cards, fills the spins,
 * cost, matches-left and max-pot texts, and wires Buy to the primary path and Close to the
 * secondary. On hide it unhooks the buttons and fades the same cards back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DespBuyBannerController : BannerController
{
    public Button BuyButton;
    public Button CloseButton;
	
	public ZenteNix.Localization.TextLocalizer SpinsText;
	public string SingleSpinLocKey;
	public string MultipleSpinsLocKey;
	
	public ZenteNix.Localization.TextLocalizer CostText;
	
	public ZenteNix.Localization.TextLocalizer MatchesText;
	public string SingleMatchLocKey;
	public string MultipleMatchesLocKey;
	public string MatchesWrapperFormat;
	public ZenteNix.Localization.TextLocalizer MaxPotText;
	
	public GameStateManager GameStateManager;
	public SpinCostConfigVO SpinCostConfig;
	
	public bool IncludeCurrentCoins;
	public bool IncludePatternBonus;
	public int CoinMultiplier = 1;
	public bool HighlightJustPattern;

	/// <summary>
	/// Mask controllers faded out by ShowBanner, kept so HideBanner can fade exactly those cards
	/// back in.
	/// </summary>
	private CardMaskController[] hiddenCards;

	public override void ShowBanner()
	{
		if (BuyButton != null)
		{
			BuyButton.ButtonClicked += OnBuyButtonClicked;
		}

		if (CloseButton != null)
		{
			CloseButton.ButtonClicked += OnCloseButtonClicked;
		}

		// Starts with every coord; coords still in this list afterwards are the ones masked.
		var cardsToRemove = GameStateManager.board.AllCoords().ToList();

		if (HighlightJustPattern)
		{
			// Only unused pattern cards stay unmasked; every card off the pattern is masked even
			// if unused.
			foreach (var coord in GameStateManager.board.PatternCoords())
			{
				var state = GameStateManager.board.GetCardStateAt(coord);

				// we want to fade in the patterns that have been cleared
				if (!state.Used)
				{
					cardsToRemove.Remove(coord);
				}
			}
		}
		else
		{
			// Every unused card stays unmasked.
			foreach (var coord in GameStateManager.board.AllCoords())
			{
				var state = GameStateManager.board.GetCardStateAt(coord);

				// we want to fade in the cards that have been cleared
				// block the pattern
				if (!state.Used)
				{
					cardsToRemove.Remove(coord);
				}
			}
		}

		hiddenCards = GameStateManager.board.CardObjects(cardsToRemove).ComponentsIn<BoardCardManager>().Select(x => x.MaskController).ToArray();

		GameStateManager.board.BoardMask.FadeOut(hiddenCards);
		
		if(SpinsText != null)
		{
			int numSpins = SpinCostConfig.SpinPackSize;
			
			// The count picks the singular or plural key, e.g. a pack of 1 uses SingleSpinLocKey.
			SpinsText.Key = (numSpins == 1) ? SingleSpinLocKey : MultipleSpinsLocKey;
			SpinsText.SetReplacements(numSpins);
		}
		
		if(CostText != null)
		{
			// Cost depends on GameStateManager.TotalDesperateBuys.
			CostText.SetReplacements(SpinCostConfig.GetProgressiveSpinPackCost(GameStateManager.TotalDesperateBuys));
		}
		
		if(MatchesText != null)
		{
			// Counts unmasked cards on a 25-card board: 18 masked leaves 7.
			int matchesLeft = 25 - cardsToRemove.Count;
			
			MatchesText.Key = (matchesLeft == 1) ? SingleMatchLocKey : MultipleMatchesLocKey;
			// Every occurrence of the count's digits in the final text, e.g. "7", is swapped for
			// MatchesWrapperFormat filled with the count.
			MatchesText.ReplacementCallback = text => text.Replace(matchesLeft.ToString(), string.Format(MatchesWrapperFormat, matchesLeft));
			MatchesText.SetReplacements(matchesLeft);
		}
		
		if (MaxPotText != null)
		{
			PayoutTable table = GameStateManager.board.Config.Payouts;
			int boardPayout = PayoutMaximizer.Maximize(GameStateManager.State.BoardState.BoardCards, table).Payout;
			int adjustedBoardPayout = boardPayout * CoinMultiplier;
			int totalPayout = adjustedBoardPayout + table.BoardClearAmount + (IncludePatternBonus ? table.PatternClearAmount : 0) + (IncludeCurrentCoins ? GameStateManager.State.Coins : 0);
			
			MaxPotText.SetReplacements(totalPayout);
		}
		
		base.ShowBanner();
	}

	public override void HideBanner()
	{
		if (BuyButton != null)
		{
			BuyButton.ButtonClicked -= OnBuyButtonClicked;
		}

		if (CloseButton != null)
		{
			CloseButton.ButtonClicked -= OnCloseButtonClicked;
		}

		// Null until the banner has first been shown.
		if (hiddenCards != null)
		{
			GameStateManager.board.BoardMask.FadeIn(hiddenCards);
		}
		
		base.HideBanner();
	}

	#region event handlers

	private void OnBuyButtonClicked()
	{
		this.DispatchPrimaryCompleted();
	}

	private void OnCloseButtonClicked()
	{
		this.DispatchSecondaryCompleted();
	}

	#endregion
}
