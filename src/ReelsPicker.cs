/*
 * Chooses the ranks each reel lands on. DefaultReelsPicker draws each column's rank by weight and
 * lowers the weight of ranks already used in that column. FTUEReelsPicker and JackpotReelsPicker
 * reuse that draw, then let a GuaranteedWinReelsProvider rewrite the result so the board's pattern
 * cards, and then all of its cards, can be completed by set spins. The provider plans, per column,
 * which unused board card to show at each remaining spin up to the target, uses the plan's entry
 * for the current spin, and caps the number of jokers. ReelSelectionParams carries the board,
 * pattern, spin counts and evaluator that every picker reads.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DefaultReelsPicker : IReelsPicker {

	/// <summary>
	/// Each picker instance draws from its own generator; selectionParams.Rng is not read here.
	/// </summary>
	private System.Random rng = new System.Random();

	public DefaultReelsPicker(ReelConfigVO config) {
		Config = config;
	}

	public ReelConfigVO Config { get; private set; }

	public virtual bool ShouldUse(ReelSelectionParams selectionParams) {
		return true;
	}
	
	public virtual CardRank[] Pick(ReelSelectionParams selectionParams) {
		CardRank[] results = new CardRank[selectionParams.NumColumns];

		for (int i = 0; i < results.Length; i++) {
			results[i] = PickRank(selectionParams, i);
		}

		return results;
	}

	/// <summary>
	/// Returns None when there is no config or no weights; otherwise it makes a weighted draw over
	/// GetWeights, which the subclasses override.
	/// </summary>
	public virtual CardRank PickRank(ReelSelectionParams selectionParams, int index) {
		if (Config == null) {
			return CardRank.None;
		}

		IList<RankWeight> rankWeights = GetWeights(selectionParams, index).ToList();
		IList<int> weights = rankWeights.Select(x => x.weight).ToList();
		int finalRankIndex = 0;
		if (weights.Count > 0) {
			finalRankIndex = RandomUtil.WeightedIndex(weights, rng);
			return rankWeights[finalRankIndex].rank;
		}

		return CardRank.None;
	}

	public virtual IEnumerable<RankWeight> GetWeights(ReelSelectionParams selectionParams, int index) {
		// BoardCards is indexed [column][row], so index selects one reel's column. A rank already
		// used there has its weight cut by matchedCardReduction and clamped at zero: weight 10
		// with reduction 4 gives 6, and with reduction 12 gives 0.
		IEnumerable<CardRank> usedRanks = selectionParams.BoardState.BoardCards[index].Where(card => card.Used == true).Select(card => card.Rank);
		
		foreach (RankWeight weight in Config.weights) {
			if (usedRanks.Contains(weight.rank)) {
				yield return new RankWeight(weight.rank, Math.Max(0, weight.weight - Config.matchedCardReduction));
			} else {
				yield return weight;
			}
		}
	}
}

public class FTUEReelsPicker : DefaultReelsPicker {
	
	public FTUEReelsPicker(ReelConfigVO config) : base(config) {
		// One provider per FTUE round, pairing the pattern target and the full-card target found
		// at the same index.
		winProvidersByRound = new GuaranteedWinReelsProvider[completionSpins.Length];
		for (int i = 0; i < winProvidersByRound.Length; i++) {
			winProvidersByRound[i] = new GuaranteedWinReelsProvider() {
				TargetPatternSpin = patternSpins[i],
				TargetFullCardSpin = completionSpins[i]
			};
		}
	}
	
	// For rounds 0 - 3, target patterns and full board wins by these numbers
	private static readonly int[] patternSpins = new int[] { 13, 12, 5, 9 };
	private static readonly int[] completionSpins = new int[] { 14, 13, 10, 16 };

	private readonly GuaranteedWinReelsProvider[] winProvidersByRound;
	
	public override bool ShouldUse(ReelSelectionParams selectionParams) {
		// Applies only for round indices below four. Each spin fills at most one card per column,
		// so the picker steps aside when any column has more unused pattern cards than spins left
		// until the pattern target, or more unused cards than spins left until the full target.
		// Example: target 13 with SpinsUsed 10 leaves 4 spins, so a column with 5 unused pattern
		// cards returns false.
		int roundIndex = GetRoundIndex();
		if (roundIndex < completionSpins.Length) {
			for (int col = 0; col < 5; col++) {
				int totalCardsToFind = 0;
				int totalPatternsToFind = 0;
				for (int row = 0; row < 5; row++) {
					if (!selectionParams.BoardState.BoardCards[col][row].Used) {
						totalCardsToFind++;
						if (selectionParams.CurrentBoardPattern.GetValue(row, col)) {
							totalPatternsToFind++;
						}
					}
				}
				if ((totalPatternsToFind > 0 && winProvidersByRound[roundIndex].TargetPatternSpin - selectionParams.SpinsUsed + 1 < totalPatternsToFind) ||
					(totalCardsToFind > 0 && winProvidersByRound[roundIndex].TargetFullCardSpin - selectionParams.SpinsUsed + 1 < totalCardsToFind)) {
					return false;
				}
			}
			return true;
		}
		return false;
	}
	
	public override CardRank[] Pick(ReelSelectionParams selectionParams) {
		FTUE ftue = PlayerSingleton.Instance.GetComponent<FTUE>();
		
		// The first spin shows the scripted FirstSpinReels and marks that step done, bypassing all
		// weighting.
		if (ftue.StepIsReady(FTUEStep.FirstSpin)) {
			CardRank[] results = new CardRank[selectionParams.NumColumns];
			for (int i = 0; i < results.Length; i++) {
				results[i] = ftue.FirstSpinReels[i];
			}
			ftue.MarkAsComplete(FTUEStep.FirstSpin, true);
			return results;

		} else {
			CardRank[] results;
			int roundIndex = GetRoundIndex();
			System.Random rng = new System.Random();
			GuaranteedWinReelsProvider winProvider = winProvidersByRound[roundIndex];
			
			int retryCount = 5;
			bool invalidResults = false;
			// Repeats until invalidResults becomes true or the counter drops below zero, which
			// allows at most six passes. Rounds after the first set the flag on the first pass; in
			// round zero the loop continues while the evaluator returns a non-null result.
			do {
				retryCount--;
				results = base.Pick(selectionParams);
				winProvider.ModifyReels(selectionParams, results, rng);

				if (roundIndex < 1) {
					// For the first round we want to ensure the reels will not average major by using pokerHandEvaluator.
					// But for the second round we want joker's to be added too, which may create a major hand, so we don't do this check on the 2nd round.
					PokerHandData handData = new PokerHandData(results.Length);
					for (int i = 0; i < results.Length; i++) {
						handData.addCard(i, results[i]);
					}
					invalidResults |= (selectionParams.PokerHandEvaluator.evaluateHand(handData, -1, null) == null);

				} else {
					invalidResults = true;
				}
			} while (!invalidResults && retryCount >= 0);

			// FTUE - place a joker on the fourth reel
			if (roundIndex == 1 && selectionParams.SpinsUsed == 2 && ftue.StepIsReady(FTUEStep.JokerPlacement)) {
				results[3] = CardRank.SuperWild;
				PlayerSingleton.Instance.GetComponent<FTUE>().MarkAsComplete(FTUEStep.JokerPlacement, true);
			}
			
			return results;
		}
	}
	
	public override IEnumerable<RankWeight> GetWeights(ReelSelectionParams selectionParams, int index) {
		int totalRoundsWon = GetRoundIndex();
		// Jokers get weight zero for all of round zero and for spins up to SpinsUsed 3 of round
		// one; by this point the provider has already zeroed ranks used in the column.
		bool noJokers = totalRoundsWon == 0 || (totalRoundsWon == 1 && selectionParams.SpinsUsed <= 3);
		GuaranteedWinReelsProvider currentWinProvider = winProvidersByRound[totalRoundsWon];
		
		IEnumerable<RankWeight> baseWeights = currentWinProvider.ModifyWeights(selectionParams, index, base.GetWeights(selectionParams, index));
		foreach (RankWeight weight in baseWeights) {
			if (weight.rank == CardRank.SuperWild && noJokers) {
				yield return new RankWeight(CardRank.SuperWild, 0);
			} else {
				yield return weight;
			}
		}
	}

	private int GetRoundIndex() {
		// Uses the count of completed levels, but forces round zero while no round has been won.
		PlayerProgression playerProgression = PlayerSingleton.Get<PlayerProgression>();
		int roundIndex = playerProgression.GetTotalNumCompletedLevels();
		if (playerProgression.TotalRoundsWon == 0) {
			roundIndex = 0;
		}

		return roundIndex;
	}
}

public class GuaranteedWinReelsProvider {

	public int TargetPatternSpin { get; set; }
	public int TargetFullCardSpin { get; set; }

	public IEnumerable<RankWeight> ModifyWeights(ReelSelectionParams selectionParams, int column, IEnumerable<RankWeight> baseWeights) {
		foreach (RankWeight weight in baseWeights) {
			// Unlike the default reduction, a rank already used in this column has its weight set
			// to zero outright.
			if (!selectionParams.BoardState.BoardCards[column].Where(card => card.Used).Any(card => card.Rank == weight.rank)) {
				yield return weight;
			} else {
				yield return new RankWeight(weight.rank, 0);
			}
		}
	}

	/// <summary>
	/// Plans a schedule, solution[col][spin], naming the board card each column's reel should show
	/// on that spin, with slots 0 through TargetFullCardSpin. Pattern cards are placed first toward
	/// TargetPatternSpin, then the remaining cards toward TargetFullCardSpin. If either pass finds
	/// no free spin, the reels are left as drawn; otherwise each column with a card planned for the
	/// current spin takes that card's rank.
	/// </summary>
	public void ModifyReels(ReelSelectionParams selectionParams, CardRank[] results, System.Random rng) {
		// Solve cards for target spins.
		CardState[][] solution = new CardState[5][];
		
		// Solve for full patterns and then all cards
		for (int i = 0; i < 5; i++) {
			solution[i] = new CardState[TargetFullCardSpin + 1];
		}
		int solvedPatternCards = SolveCards(selectionParams, solution, IsUnusedPatternCard, TargetPatternSpin, rng);
		int solvedCards = SolveCards(selectionParams, solution, IsUnusedNonPatternCard, TargetFullCardSpin, rng);
		
		if (solvedPatternCards == -1 || solvedCards == -1) {
			return;
		}
		
		for (int col = 0; col < 5; col++) {
			if (solution[col][selectionParams.SpinsUsed] != null) {
				results[col] = solution[col][selectionParams.SpinsUsed].Rank;
			}
		}
		
		int maxJokers = 5;
		int totalPatternCards = 0;
		int totalCards = 0;
		for (int col = 0; col < 5; col++) {
			for (int row = 0; row < 5; row++) {
				totalPatternCards += IsUnusedPatternCard(selectionParams, col, row) ? 1 : 0;
				totalCards += IsUnusedCard(selectionParams, col, row) ? 1 : 0;
			}
		}
		// If we are still targeting patterns, then prevent double counting at unused, intersecting spots by excluding that number from the total magics we may have.
		// Similarly, when we are targeting cards, exclude all/any the unused spots that coincide with patterns, as we couldn't place them, but left those spins free.
		if (selectionParams.SpinsUsed < TargetPatternSpin) {
			// Example: 4 unused pattern cards, 2 of them landing this spin, gives max(4-2-1,0)=1
			// joker; if 3 jokers were drawn, two chosen at random become ranks absent from their
			// columns.
			maxJokers = Mathf.Max(totalPatternCards - solvedPatternCards - 1, 0);
		} else {
			maxJokers = Mathf.Max(totalCards - solvedCards - 1, 0);
		}
		int[] jokerIndexs = Enumerable.Range(0, 5).Where(i => results[i] == CardRank.SuperWild).ToArray().RandomizeArray(rng);
		if (jokerIndexs.Length > maxJokers) {
			for (int i = 0; i < jokerIndexs.Length - maxJokers; i++) {
				results[jokerIndexs[i]] = GetUnmatchingCard(selectionParams, jokerIndexs[i], rng);
			}
		}
	}

	/// <summary>
	/// Takes, in random order, the columns holding a card the selector accepts, and picks a random
	/// number of them (1 up to all) whose first accepted row goes exactly on targetSpin, so the
	/// goal completes on that spin. Every other accepted row takes a random free spin from
	/// SpinsUsed to targetSpin. Returns -1 as soon as no spin is free, otherwise the number of
	/// columns with a card on the current spin.
	/// </summary>
	private int SolveCards(ReelSelectionParams selectionParams, CardState[][] solution, Func<ReelSelectionParams, int, int, bool> cardSelector, int targetSpin, System.Random rng) {
		int solveCount = 0;

		// Solve for target card arrangements.
		int[] columns = Enumerable.Range(0, 5).Where(column => Enumerable.Range(0, 5).Any(row => cardSelector(selectionParams, row, column))).ToArray().RandomizeArray(rng);
		int targetCardColumns = rng.Next(1, columns.Length + 1);

		for (int i = 0; i < columns.Length; i++) {
			CardState[] columnSolution = solution[columns[i]];
			int[] rows = Enumerable.Range(0, 5).Where(row => cardSelector(selectionParams, row, columns[i])).ToArray().RandomizeArray(rng);

			for (int j = 0; j < rows.Length; j++) {
				int spinIndex = 0;

				if (j == 0 && i < targetCardColumns) {
					spinIndex = targetSpin;
				} else {
		     		spinIndex = PickEmptySpin(columnSolution, selectionParams.SpinsUsed, targetSpin, rng);
					if (spinIndex == -1) {
						return -1;
					}
				}
				columnSolution[spinIndex] = selectionParams.BoardState.BoardCards[columns[i]][rows[j]];
			}
			if (columnSolution[selectionParams.SpinsUsed] != null) {
				solveCount++;
			}
		}

		return solveCount;
	}

	private int PickEmptySpin(CardState[] solutionColumn, int usedSpins, int targetFinalSpin, System.Random rng) {
		// Counts the empty slots in the window [usedSpins, targetFinalSpin] by subtracting the
		// number of slots before and after that window. Example: 15 empty slots, usedSpins 3 and
		// target 10 give 15-3-4=8, which are slots 3 to 10; the method returns a random k-th empty
		// slot inside that window.
		int emptySpinCount = solutionColumn.Count(x => x == null) - usedSpins - (solutionColumn.Length - 1 - targetFinalSpin);
		if (emptySpinCount > 0) {
			int randomIndex = rng.Next(0, emptySpinCount);
			for (int i = usedSpins; i <= targetFinalSpin; i++) {
				if (solutionColumn[i] == null) {
					if (randomIndex == 0) {
						return i;
					} else {
						randomIndex--;
					}
				}
			}
		}
		return -1;
	}

	private CardRank GetUnmatchingCard(ReelSelectionParams selectionParams, int column, System.Random rng) {
		// Scans ranks from a random start up to 13, then wraps around from 1, returning the first
		// rank held by no card in the column, used or not; returns None when all 13 ranks appear.
		int start = rng.Next(1, 14);
		int candidate = start;
		while (candidate <= 13) {
			if (!selectionParams.BoardState.BoardCards[column].Any(card => (int)card.Rank == candidate)) {
				return (CardRank)candidate;
			}
			candidate++;
		}
		candidate = 1;
		while (candidate < start) {
			if (!selectionParams.BoardState.BoardCards[column].Any(card => (int)card.Rank == candidate)) {
				return (CardRank)candidate;
			}
			candidate++;
		}
		return CardRank.None;
	}

	private bool IsUnusedPatternCard(ReelSelectionParams selectionParams, int row, int column) {
		return !selectionParams.BoardState.BoardCards[column][row].Used && selectionParams.CurrentBoardPattern.GetValue(row, column) == true;
	}

	private bool IsUnusedNonPatternCard(ReelSelectionParams selectionParams, int row, int column) {
		return !selectionParams.BoardState.BoardCards[column][row].Used && selectionParams.CurrentBoardPattern.GetValue(row, column) == false;
	}

	private bool IsUnusedCard(ReelSelectionParams selectionParams, int row, int column) {
		return !selectionParams.BoardState.BoardCards[column][row].Used;
	}
}

public class JackpotReelsPicker : DefaultReelsPicker {
	
	private static readonly string JACKPOT_MASTER_SWITCH_KEY = "RatingJackpotEnabled";
	private static readonly string JACKPOT_SEEN_KEY = "GivenJackpot";
	private static readonly string ROUND_STARTS_KEY = "JackpotRoundStarts";
	
	public JackpotReelsPicker(ReelConfigVO config) : base(config) {
	}
	
	private GuaranteedWinReelsProvider winProvider;
	private bool didRecordRoundStarts = false;

	public override bool ShouldUse(ReelSelectionParams selectionParams) {
		bool userEligbleToRate;
		// Applies only when the rating schedule reports eligibility. A stored round-start count
		// that differs from the current count means Pick already recorded another round, so the
		// picker declines.
		if (PlayerSingleton.Get<RatingSchedule>().IsEligibleToRate(out userEligbleToRate, true) && userEligbleToRate) {
			// Prevent Jackpot from adding boards if it's possible to add tile replacements to existing ones from this point in the round.
			// For instance, if the user is prompted to rate on round 2 on the final spin, we don't want to add a new round 3 to use jackpot reels, since they cannot join the new round with free upgrades.
			object roundStartStorage = PlayerSingleton.Get<GenericDataStore>().GetData(ROUND_STARTS_KEY, null);
			if (roundStartStorage != null && ((int)roundStartStorage != PlayerSingleton.Get<PlayerProgression>().TotalRoundsStarted)) {
				return false;
			}

			int maxSpins = selectionParams.SpinsUsed + selectionParams.SpinsRemaining - 1;  // -1 for the extra spin added by the jackpot.

			for (int i = 0; i < 5; i++) {
				int totalCardsToFind = 0;
				int totalPatternsToFind = 0;
				for (int j = 0; j < 5; j++) {
					if (!selectionParams.BoardState.BoardCards[i][j].Used) {
						totalCardsToFind++;
						if (selectionParams.CurrentBoardPattern.GetValue(j, i)) {
							totalPatternsToFind++;
						}
					}
				}
				// Same per-column feasibility test as the FTUE picker, with the pattern target at
				// 75% of maxSpins, truncated: SpinsUsed 4 and SpinsRemaining 17 give maxSpins 20
				// and a pattern target of 15.
				if ((totalPatternsToFind > 0 && (int)(maxSpins * 0.75f) - selectionParams.SpinsUsed + 1 < totalPatternsToFind) ||
					(totalCardsToFind > 0 && maxSpins - selectionParams.SpinsUsed + 1 < totalCardsToFind)) {
					return false;
				}
			}
			return true;
		}

		return false;
	}
	
	public override CardRank[] Pick(ReelSelectionParams selectionParams) {
		int lastSpin = selectionParams.SpinsUsed + selectionParams.SpinsRemaining - 1;  // -1 for the extra spin added by the jackpot.

		// The provider is rebuilt whenever the last spin moves, e.g. when the spins remaining
		// change, so its targets follow the round's current length.
		if (winProvider == null || winProvider.TargetFullCardSpin != lastSpin) {
			winProvider = new GuaranteedWinReelsProvider() {
				TargetPatternSpin = (int)(lastSpin * 0.75f),
				TargetFullCardSpin = lastSpin
			};
		}

		// Records the round once per picker instance; ShouldUse compares against this stored
		// value.
		if (!didRecordRoundStarts) {
			didRecordRoundStarts = true;
			PlayerSingleton.Get<GenericDataStore>().SetData(ROUND_STARTS_KEY, PlayerSingleton.Get<PlayerProgression>().TotalRoundsStarted);
		}

		System.Random rng = new System.Random();
		// At the midpoint spin, (int)(lastSpin*0.5) (e.g. 10 of 20), if the flag is unseen and the
		// runtime configuration enables it, every reel gets the same random rank from 1 to 13, and
		// the flag is marked seen first.
		if (selectionParams.SpinsUsed == (int)(lastSpin * 0.5f) &&
			!PlayerSingleton.Get<SeenFlags>().HasSeen(JACKPOT_SEEN_KEY) &&
			PlayerSingleton.Get<RuntimeConfiguration>().GetBoolValue(JACKPOT_MASTER_SWITCH_KEY, false)) {

			PlayerSingleton.Get<SeenFlags>().MarkSeen(JACKPOT_SEEN_KEY, 1, default(DateTime));
			CardRank[] jokers = new CardRank[selectionParams.NumColumns];
			CardRank rank = (CardRank)rng.Next(1, 14);
			for (int i = 0; i < jokers.Length; i++) {
				jokers[i] = rank;
			}
			return jokers;
		}

		CardRank[] ranks = base.Pick(selectionParams);
		winProvider.ModifyReels(selectionParams, ranks, rng);
		return ranks;
	}
	
	public override IEnumerable<RankWeight> GetWeights(ReelSelectionParams selectionParams, int index) {
		// Relies on winProvider having been assigned in Pick; base.Pick reaches this method
		// through PickRank only after that assignment.
		return winProvider.ModifyWeights(selectionParams, index, base.GetWeights(selectionParams, index));
	}
}

/// <summary>
/// Inputs shared by the pickers and reels; the pickers here do not read Rng, which ReelManager
/// passes to each reel's Spin.
/// </summary>
[System.Serializable]
public class ReelSelectionParams {

	public int NumColumns { get; set; }
	public int SpinsUsed { get; set; }
	public int SpinsRemaining { get; set; }
	public int ExtraSpins { get; set; }
	public BoardState BoardState { get; set; }
	public PokerHandEvaluator PokerHandEvaluator { get; set; }
	public BoardPattern CurrentBoardPattern { get; set; }
	public System.Random Rng { get; set; }
}
