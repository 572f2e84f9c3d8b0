using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A round through the host's "BoardScene": setup, spins, matches, lines, pattern, poker hands, feedback.</summary>
public class BoardTests : WorldTest
{
    private static GameStateManager Round { get { return World.Round; } }
    private static BoardManager Board { get { return World.Round.board; } }

    private static CardState Cell(int row, int column)
    {
        return Board.State.BoardCards[column - 1][row - 1];
    }

    [Fact]
    public void TheTutorialRoundIsLaidOutWithItsPatternSpinsAndEmptyReels()
    {
        Boot();
        Assert.Equal(14, Round.AdjustedSpins);
        Assert.All(Board.State.ReelCards, x => Assert.Equal(CardRank.None, x.Rank));
        BoardCardManager card = EngineHost.Find("Card_3_3").GetComponent<BoardCardManager>();
        Assert.Equal(2, card.Row);
        Assert.Equal(2, card.Column);
        Assert.True(card.IsPattern);
        Assert.False(EngineHost.Find("Card_1_2").GetComponent<BoardCardManager>().IsPattern);
        Assert.Equal(CardRank.King, Cell(3, 3).Rank);
        Assert.True(SpinButtonReady);
        Assert.Contains("[K]", World.Describe());

        // A new board: five distinct ranks in every column, reels empty.
        var fresh = new BoardState();
        Board.InitializeState(fresh);
        Assert.All(fresh.BoardCards, column => Assert.Equal(5, column.Select(x => x.Rank).Distinct().Count(r => r >= CardRank.Ace && r <= CardRank.King)));
        Assert.All(fresh.ReelCards, x => Assert.Equal(CardRank.None, x.Rank));
    }

    [Fact]
    public void DestroyedControllersLetGoOfThePlayersEvents()
    {
        Boot();
        FTUEActiveController wayOut = EngineHost.AllObjects.Select(g => g.GetComponent<FTUEActiveController>()).First(c => c != null);
        NumStarsActiveController stars = new GameObject("Stars").AddComponent<NumStarsActiveController>();
        EngineHost.Frame();
        UnityEngine.Object.Destroy(wayOut.gameObject);
        UnityEngine.Object.Destroy(stars.gameObject);
        EngineHost.Frame();

        PlayerProgression progression = World.Player.GetComponent<PlayerProgression>();
        var handlers = new System.Delegate[] { World.Player.GetComponent<FTUE>().CompletedStepsChanged, progression.NumCompletedLevelsUpdated,
            progression.NumTotalRoundsWonUpdated }.Where(d => d != null).SelectMany(d => d.GetInvocationList());
        Assert.DoesNotContain(handlers, h => ReferenceEquals(h.Target, wayOut) || ReferenceEquals(h.Target, stars));
    }

    [Fact]
    public void TheFirstSpinShowsTheTutorialReelsAndCountsASpin()
    {
        Boot();
        Click("SpinButton", 3f);
        FTUE ftue = World.Player.GetComponent<FTUE>();
        Assert.Equal(ftue.FirstSpinReels, Board.State.ReelCards.Select(x => x.Rank).ToArray());
        Assert.True(ftue.StepIsComplete(FTUEStep.FirstSpin));
        Assert.Equal(13, Round.AdjustedSpins);
        Assert.False(SpinButtonReady);
        Assert.True(Board.HasMatches());
    }

    [Fact]
    public void MatchingCardsPaysCoinsAndTheRowPaysItsLine()
    {
        Boot();
        Click("SpinButton", 3f);
        // Card_2_1 is a 2; no reel shows a 2 and there is no joker.
        Click("Card_2_1");
        Assert.False(Cell(2, 1).Used);
        Assert.Equal(0, Round.State.Coins);

        Click("Card_1_1");
        Assert.True(Cell(1, 1).Used);
        Assert.True(Board.State.ReelCards[0].Used);
        Assert.Equal(10, Round.State.Coins);
        Click("Card_1_2");
        Click("Card_1_3");
        Click("Card_1_4");
        Click("Card_1_5", 3f);
        // 4 more matches and the top row's single line (100).
        Assert.Equal(140, Round.State.Coins);
        Assert.Equal(1, Round.State.RoundStats.LineCounts[0]);
        Assert.Equal(140, Round.SessionCoinsDisplay.Amount);
        WaitForSpinButton();
    }

    [Fact]
    public void APokerHandAndAJokerBonusOnTheReelsPayTheirTableAmounts()
    {
        Boot();
        Spin(CardRank.Seven, CardRank.Seven, CardRank.Seven, CardRank.Two, CardRank.Nine);
        Assert.Equal(100, Round.State.Coins);
        Assert.Equal(1, Round.State.RoundStats.PokerHandCounts[(int)PokerHandType.ThreeOfAKind]);

        // Only the 7 of column 2 matches; the other reels were used up when they stopped.
        Click("Card_2_2");
        // Jokers are wild: three of them and two 4s are five of a kind (1000) plus the 3-joker bonus (200).
        int before = Round.State.Coins;
        Spin(CardRank.SuperWild, CardRank.Four, CardRank.SuperWild, CardRank.Four, CardRank.SuperWild);
        Assert.Equal(before + 1200, Round.State.Coins);
        Assert.Equal(1, Round.State.RoundStats.PokerHandCounts[(int)PokerHandType.FiveOfAKind]);
    }

    [Fact]
    public void AJokerMatchesAnyCardAndTheNearestJokerIsUsed()
    {
        Boot();
        Spin(CardRank.Two, CardRank.Two, CardRank.Two, CardRank.SuperWild, CardRank.Two);
        // Card_2_1 (column 1) is a 2 of its own reel; Card_3_2 (an 8) needs the joker on reel 4.
        Click("Card_3_2");
        Assert.True(Cell(3, 2).Used);
        Assert.True(Board.State.ReelCards[3].Used);
        // Reel 2 (column 3 holds a 2) stays unused.
        Assert.False(Board.State.ReelCards[2].Used);
    }

    [Fact]
    public void AReelWithoutATeaserSpinsAndOnceUsedRefusesASecondCardOfItsRank()
    {
        Boot();
        Board.Reels.Reels[0].Teaser = null;
        // A second Ace in column 1, under Card_1_1's.
        Cell(2, 1).Rank = CardRank.Ace;
        Spin(CardRank.Ace, CardRank.Seven, CardRank.King, CardRank.Ace, CardRank.Three);
        Click("Card_1_1");
        Assert.True(Board.State.ReelCards[0].Used);
        // A copy of the board keeps the spin's match count.
        Assert.Equal(1, Board.State.Clone().MatchesThisSpin);
        int coins = Round.State.Coins;
        Click("Card_2_1");
        Assert.False(Cell(2, 1).Used);
        Assert.Equal(coins, Round.State.Coins);
    }

    [Fact]
    public void ACopiedFeedbackSetKeepsItsCompletionRule()
    {
        var set = new InGameFeedbackSet { Requirement = InGameFeedbackSet.CompletionRequirement.WaitForOne };
        Assert.Equal(InGameFeedbackSet.CompletionRequirement.WaitForOne, ((InGameFeedbackSet)set.Clone()).Requirement);
    }

    [Fact]
    public void CompletingThePatternPaysItAndWinsTheFirstRound()
    {
        Boot();
        MatchTheTutorialPatternButOne();
        Assert.False(Board.AreGoalsMet());
        int before = Round.State.Coins;
        Assert.True(EngineHost.Click("Card_5_5"));
        // Card_4_2 closed the SW-NE diagonal; the last card closes the NW-SE one (100) and the
        // pattern (500); a first-round pattern wins, paying the 12 unused spins (50 each).
        Assert.True(Board.AreGoalsMet());
        Assert.True(Round.State.Won);
        Assert.Equal(2, Round.State.RoundStats.LineCounts[0]);
        Assert.Equal(before + 100 + 500 + 600, Round.State.Coins);
        int won = Round.State.Coins;
        int purse = World.Player.GetComponent<CoinPurse>().Coins;
        EngineHost.Run(15);
        Assert.Equal(purse + won, World.Player.GetComponent<CoinPurse>().Coins);
        Assert.Equal(World.LobbyScene, World.StateSwitch.CurrentState);
        Assert.Equal(1, World.Player.GetComponent<PlayerProgression>().TotalRoundsWon);
        // The lobby lights the deck's gem for the level won.
        Assert.Equal(1, Card("Classic").GemTierContainers[0].GemInstances.Count(g => g.Enabled));
    }

    [Fact]
    public void TheLastCardPaysTheFullCard()
    {
        Boot();
        foreach (CardState card in Board.State.BoardCards.SelectMany(x => x).Where(x => x != Cell(2, 1)))
        {
            card.Used = true;
        }
        // Goals met before: the pattern is not paid again (restored-board rule).
        Board.InitializeBoard(Board.State, Board.CurrentBoardPattern, false);
        Round.activateButtons();
        Spin(CardRank.Two, CardRank.Nine, CardRank.Nine, CardRank.Nine, CardRank.Eight);
        int afterSpin = Round.State.Coins;
        Assert.True(EngineHost.Click("Card_2_1"));
        Assert.True(Board.CompletedFullCard());
        // Row 2 and column 1 (two lines, 300), the full card (1000), 13 unused spins (650).
        Assert.Equal(afterSpin + 300 + 1000 + 650, Round.State.Coins);
        Assert.True(Round.State.Won);
    }

    private static PokerHandType? Hand(PayoutTable payouts, params CardRank[] cards)
    {
        var data = new PokerHandData(cards.Length);
        for (int i = 0; i < cards.Length; i++)
        {
            data.addCard(i, cards[i]);
        }
        PokerPrizeData prize = new GameObject("Evaluator").AddComponent<PokerHandEvaluator>().evaluateHand(data, -1, payouts);
        return prize == null ? (PokerHandType?)null : prize.Type;
    }

    [Fact]
    public void PokerHandsAreFoundWithJokersWildAndOnlyPaidHandsCount()
    {
        EngineHost.Reset();
        const CardRank J = CardRank.SuperWild;
        Assert.Null(Hand(null, CardRank.Ace, CardRank.Ace, CardRank.Three, CardRank.Nine, CardRank.King));
        Assert.Equal(PokerHandType.TwoPair, Hand(null, CardRank.Ace, CardRank.Ace, CardRank.Three, CardRank.Three, CardRank.King));
        Assert.Equal(PokerHandType.ThreeOfAKind, Hand(null, CardRank.Ace, J, CardRank.Three, CardRank.Nine, CardRank.Ace));
        Assert.Equal(PokerHandType.Straight, Hand(null, CardRank.Ten, CardRank.Jack, J, CardRank.King, CardRank.Ace));
        Assert.Equal(PokerHandType.Straight, Hand(null, CardRank.Ace, CardRank.Two, CardRank.Three, CardRank.Four, CardRank.Five));
        Assert.Null(Hand(null, CardRank.Queen, CardRank.King, CardRank.Ace, CardRank.Two, CardRank.Five));
        Assert.Equal(PokerHandType.FullHouse, Hand(null, CardRank.Two, CardRank.Two, J, CardRank.Five, CardRank.Five));
        Assert.Equal(PokerHandType.FourOfAKind, Hand(null, CardRank.Two, J, J, CardRank.Two, CardRank.Five));
        Assert.Equal(PokerHandType.FiveOfAKind, Hand(null, J, J, J, J, J));
        Assert.Null(Hand(null, CardRank.Two, CardRank.None, CardRank.None, CardRank.Two, CardRank.None));

        // A table that pays nothing for a straight gives way to the best hand it pays.
        PayoutTable payouts = new GameObject("Payouts").AddComponent<PayoutTable>();
        World.Set(payouts, "pokerHandAmounts", new[] { PayEntry(PokerHandType.TwoPair, 5), PayEntry(PokerHandType.ThreeOfAKind, 10) });
        Assert.Equal(PokerHandType.ThreeOfAKind, Hand(payouts, CardRank.Ten, CardRank.Jack, J, J, CardRank.Ace));
    }

    private static PayoutTable.PokerHandEntry PayEntry(PokerHandType type, int amount)
    {
        return World.New<PayoutTable.PokerHandEntry>("HandType", type,
            "Value", World.New<PayoutTable.ValueEntry>("amount", amount, "runtimeOverrideKey", "", "cachedAmount", amount));
    }

    [Fact]
    public void ReelPickersFollowTheirRules()
    {
        Boot();
        ReelConfigVO config = Board.Reels.ReelConfig;
        var selection = new ReelSelectionParams
        {
            NumColumns = 5, SpinsUsed = 0, SpinsRemaining = 8, BoardState = Board.State,
            PokerHandEvaluator = Board.GetComponent<PokerHandEvaluator>(), CurrentBoardPattern = Board.CurrentBoardPattern,
        };
        // Default: a rank already matched in the column loses matchedCardReduction (floored at 0).
        Cell(1, 1).Used = true;
        config.matchedCardReduction = 4;
        var weights = new DefaultReelsPicker(config).GetWeights(selection, 0).ToDictionary(x => x.rank, x => x.weight);
        Assert.Equal(6, weights[CardRank.Ace]);
        Assert.Equal(10, weights[CardRank.Two]);

        // FTUE: the first spin gives the tutorial reels once; round 0 has no jokers.
        var ftuePicker = new FTUEReelsPicker(config);
        FTUE ftue = World.Player.GetComponent<FTUE>();
        Assert.True(ftuePicker.ShouldUse(selection));
        Assert.Equal(ftue.FirstSpinReels, ftuePicker.Pick(selection));
        Assert.True(ftue.StepIsComplete(FTUEStep.FirstSpin));
        Assert.Equal(0, ftuePicker.GetWeights(selection, 1).Single(x => x.rank == CardRank.SuperWild).weight);
        CardRank[] steered = ftuePicker.Pick(selection);
        Assert.Equal(5, steered.Length);
        Assert.DoesNotContain(CardRank.SuperWild, steered);
        // A target spin (13 for the pattern) that the unused pattern cards of a column can't reach.
        selection.SpinsUsed = 13;
        Assert.False(ftuePicker.ShouldUse(selection));

        // Jackpot: only for players eligible to rate (a new player is not).
        Assert.False(new JackpotReelsPicker(config).ShouldUse(selection));
    }
}
