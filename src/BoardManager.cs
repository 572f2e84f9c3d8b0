/*
 * Drives a five-by-five card grid that the player matches against five reel cards, and turns
 * matches into coins and on-screen feedback. InitializeBoard installs a BoardState (building a
 * fresh one through InitializeState when none is given), lays out the columns and restores reels
 * that had already stopped. StartSpin hands the state to ReelManager, whose events feed
 * OnReelsPicked and then FinishReelSpin once per reel; the last reel to stop triggers the
 * poker-hand and joker checks. Each click goes through CardClicked, GetMatchWinnings and
 * ApplyMatchWinnings until HasMatches turns false, and then finishedMatching reports to the
 * GameStateManager. Awake must run before anything else because it builds the shared coordinates
 * table.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// NOTE: This class isn't just a wrapper around BoardState, but rather determines how to
// interpret board state in a particular game context. As such, this class isn't suitable
// for passing around game board state independent of the local context, like for
// "Goal" board predictions for upcoming levels, or various boards in the level preview.
// The BoardState representation should be used for anything that needs to reason about
// a game board.
// The coordinate system used to access BoardState is [Column][Row], however in game the
// Reels are considered to be the 6th Row. When thinking of values along the edges, keep
// this in mind, as "All cells in row 0" would include corner cells, where as "All cells
// in Row 5" would not include corner cells, and would be needlessly complex.
[RequireComponent(typeof(PokerHandEvaluator))]
public class BoardManager : MonoBehaviour {

    public BoardConfigVO BoardConfig;

    public GameObject[] columns;
    public ReelManager Reels;
    public CardSelectionManager cardSelector;
    public GameStateManager stateManager;
    public GameObject floatyText;
    public int noMatchesWaitSeconds;
    public InGameFeedbackMapping feedbackMapping;
    public InGameFeedbackDisplay feedbackDisplay;
    /// <summary>
    /// Turns on row, column and diagonal clear detection in GetMatchWinnings; when false a match
    /// pays only the single match, pattern and full card awards.
    /// </summary>
    public bool useLines;
    /// <summary>
    /// Delay handed to StartHints after the reels stop, or after a match that still leaves a usable
    /// reel.
    /// </summary>
    public float hintSeconds;
    public FTUEDialogs FTUEDialogs;

    public BoardMaskController BoardMask;

    public BoardState State { get; private set; }
    public BoardConfigVO Config { get { return BoardConfig; } }
    /// <summary>
    /// Replaced with a new queue on every FinishReelSpin call; finishedMatching waits for it to
    /// complete before hiding it.
    /// </summary>
    public InGameFeedbackQueue ReelFeedbackQueue { get; set; }
    /// <summary>
    /// Mirrors gameOver, which is set by InitializeBoard's won argument or by any applied winnings
    /// that carry a win.
    /// </summary>
    public bool Completed { get { return gameOver; } }
    public float CoinMultiplier { get; set; }
    /// <summary>
    /// Counts only the 25 grid cells; reel cards are not included.
    /// </summary>
    public int NumUnusedCards {
        get {
            return CardStates(AllCoords()).Where(x => !x.Used).Count();            
        }
    }
    public BoardPattern CurrentBoardPattern { get; private set; }

    /// <summary>
    /// One flag per reel, set in OnReelsPicked and cleared in FinishReelSpin; CardClicked will not
    /// match against a reel whose flag is still set.
    /// </summary>
    bool[] reelSpinStates;
    bool gameOver;
    /// <summary>
    /// Makes the pattern award fire at most once per board; it starts as AreGoalsMet so a restored
    /// board that already met its goals is not paid again.
    /// </summary>
    bool displayedPatternFeedback;
    PokerHandEvaluator pokerHandEvaluator;
    /// <summary>
    /// Shared RowColumn instances indexed [column][row], built once in Awake; every coordinate
    /// enumerator below yields these same objects.
    /// </summary>
    RowColumn[][] coordinates;
    /// <summary>
    /// While true, CardClicked ignores every click.
    /// </summary>
    bool startingUp = false;

    public Action Initialized { get; set; }
    public Action StateChanged { get; set; }
    public Action<int> CoinsAwarded { get; set; }
    public Action ReelsFinishedSpinning { get; set; }
    public Action FinishedMatching { get; set; }
    public Action<MatchWinnings> EarnedMatchWinnings { get; set; }
    public Action<PokerHandInGameFeedbackData> EarnedPokerHand { get; set; }
    public Action<JokerBonusPrizeData> EarnedJokerBonus { get; set; }
    public Action<int> MatchCountReported { get; set; }
    public bool DebugAllMatchMode { get; set; }

    /// <summary>
    /// These delegates start as no-ops so they can be invoked directly; StateChanged,
    /// ReelsFinishedSpinning, FinishedMatching and EarnedJokerBonus stay null and are null-checked
    /// at each call.
    /// </summary>
    public BoardManager() {
        Initialized = () => { };
        CoinsAwarded = (_) => { };
        EarnedPokerHand = (_) => { };
        EarnedMatchWinnings = (_) => { };
        MatchCountReported = (_) => { };
    }

    void Awake() {
        pokerHandEvaluator = GetComponent<PokerHandEvaluator>();
        // Must come before any CardStates or CardObjects call, including the one in Start, because
        // they all read coordinates.
        AllocateCoordinates();
        Reels.ReelsPicked += OnReelsPicked;
        Reels.ReelFinishedSpinning += OnReelFinishedSpinning;
    }

    void Start() {
        // Hooks the click handler onto all 25 card views.
        foreach (BoardCardManager cardManager in CardObjects(AllCoords()).ComponentsIn<BoardCardManager>()) {
            cardManager.Clicked += CardClicked;
        }
    }

    void OnScreenTransitionIn() {
        startingUp = true;
    }

    void OnScreenTransitionInFinished() {
        startingUp = false;
        // When no reel card is left to match, buttons are activated only after the startup
        // feedback has finished showing.
        if (!HasMatches()) {
            StartCoroutine(WaitForStartupFeedback());
        }
    }

    void OnScreenTransitionOut() {
        DooberManagerSingleton.Instance.GetComponent<DooberManager>().CollectDoobers(false);
        if (ReelFeedbackQueue != null) {
            ReelFeedbackQueue.HideFeedback(immediate: true);
        }
    }

    #region Board Setup and Initialization
    public void InitializeBoard(BoardState existingState, BoardPattern boardPattern, bool won) {
        // If we don't have an existingState, we create new board state and initialize it.
        if (existingState == null) {
            existingState = new BoardState();
            InitializeState(existingState);
        }

        State = existingState;
        CurrentBoardPattern = boardPattern;
        // A board that was already won skips matching and goes straight to the win flow below.
        gameOver = won;
        displayedPatternFeedback = AreGoalsMet();

        // Five reels, all not spinning; FinishReelSpin relies on this to tell a restore apart from
        // a live spin.
        reelSpinStates = new bool[5];
        Reels.SetReels(State.ReelCards);

        for (int i = 0; i < columns.Length; i++) {
            var column = boardPattern.GetColumn(i);
            columns[i].GetComponent<ColumnManager>().LayoutCards(State.BoardCards[i], i, column);
            // A reel with a rank was spun in the saved state. With every flag false,
            // FinishReelSpin sees finishedAllReels as true, so doneSpinning stays false and the
            // poker hand and joker bonus are not paid again; only the reel's used state is
            // restored.
            if (State.ReelCards[i].Rank != CardRank.None) {
                // Mark this reel spin finished rather than doing the full USE animation.
                FinishReelSpin(i);
            }
        }

        // Multipliers are reset before the doubling below so a reused view does not keep an old
        // value.
        foreach (BoardCardManager card in CardObjects(AllCoords()).ComponentsIn<BoardCardManager>()) {
            card.SetMultiplier(1);
        }
        BoardMask.FadeIn(CardObjects(AllCoords()).ComponentsIn<BoardCardManager>().Select(x => x.MaskController).ToArray(), true);

        if (displayedPatternFeedback) {
            // Once the pattern goal is met, every still-unused card shows a multiplier of 2.
            foreach (BoardCardManager card in CardObjects(AllCoords().Where(x => !GetCardStateAt(x).Used)).ComponentsIn<BoardCardManager>()) {
                card.SetMultiplier(2);
            }
        }
        else{
            StopHints();
        }

        if (gameOver) {
            stateManager.InitializeButtons (false, true);
            feedbackDisplay.Show(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.Win, CreateWinFeedbackData()));
            stateManager.StartCoroutine(stateManager.GameWon());
        } else {
            bool hasMatches = HasMatches();
            stateManager.InitializeButtons (hasMatches, false);
            stateManager.hideButtons();
        }
        Initialized();
    }

    public void InitializeState(BoardState state) {
        List<CardState> cards = new List<CardState> (25);

        for (int i = 0; i < state.BoardCards.Length; ++i) {
            // Each column asks the selector for as many ranks as it has rows; the returned ints
            // are cast straight to CardRank.
            List<int> selectedCards = cardSelector.pickCards (state.BoardCards [i].Length);
            for (int j = 0; j < selectedCards.Count; ++j) {
                CardState card = new CardState ((CardRank)selectedCards[j]);
                state.BoardCards [i] [j] = card;
                cards.Add (card);
            }
        }

        for (int i = 0; i < state.ReelCards.Length; i++) {
            // A rank of None marks a reel that has not been spun yet; HasMatches treats such a
            // reel as not available.
            state.ReelCards[i] = new CardState(CardRank.None);
        }

        state.MatchesThisSpin = 0;
    }

    public void StartSpin (int spinsUsed, int spinsRemaining, int extraSpins) {
        StopHints();
        ReelSelectionParams spinParam = new ReelSelectionParams();
        spinParam.NumColumns = 5;
        spinParam.SpinsUsed = spinsUsed;
        spinParam.SpinsRemaining = spinsRemaining;
        spinParam.ExtraSpins = extraSpins;
        spinParam.BoardState = State;
        spinParam.PokerHandEvaluator = pokerHandEvaluator;
        spinParam.CurrentBoardPattern = CurrentBoardPattern;
        // A new Random is created for every spin; the reel results come back through the
        // ReelsPicked and ReelFinishedSpinning events subscribed in Awake.
        spinParam.Rng = new System.Random();
        Reels.StartCoroutine(Reels.SpinReels(spinParam));
    }

    void OnReelsPicked(object sender, EventArgs e) {
        // Assumes ReelManager always raises this event with ReelsPickedEventArgs.
        CardRank[] ReelResults = ((ReelManager.ReelsPickedEventArgs)e).Results;
        for(int i = 0; i < ReelResults.Length; i++) {
            State.ReelCards[i] = new CardState(ReelResults[i]);
            // Marks the reel as spinning so it cannot be matched until its FinishReelSpin call.
            reelSpinStates[i] = true;
        }
        // Counts the reels that are SuperWild or equal an unused card in their own column; for
        // example, if only reels 0 and 3 have such a card, 2 is reported.
        int matchCount = Enumerable.Range(0, ReelResults.Length).Count(i => CardWorksForColumn(CardStates(ColumnCoords(i)), State.ReelCards[i].Rank));
        MatchCountReported(matchCount);
        if (StateChanged != null)
            StateChanged ();
    }

    void OnReelFinishedSpinning(object sender, EventArgs e) {
        FinishReelSpin(((ReelManager.ReelFinishedSpinningEventArgs)e).Index);
    }

    public void FinishReelSpin(int index) {
        ReelFeedbackQueue = new InGameFeedbackQueue();
        if (!State.ReelCards[index].Used) {
            // A reel with nothing to match in its own column is used up at once; a SuperWild
            // always counts as matching, so it is never used up here.
            if (!CardWorksForColumn(CardStates(ColumnCoords(index)), State.ReelCards[index].Rank)) {
                UseReel(index);
            }
            // The JokerIntro step is tied to the fourth reel; once marked complete, StepIsReady
            // should keep it from showing again.
            if (index == 3 && PlayerSingleton.Instance.GetComponent<FTUE>().StepIsReady(FTUEStep.JokerIntro)) {
                if (FTUEDialogs != null) {
                    FTUEDialogs.ShowDialog(FTUEStep.JokerIntro);
                }
                PlayerSingleton.Instance.GetComponent<FTUE>().MarkAsComplete(FTUEStep.JokerIntro, true);
            }
        }
        // Taken before this reel's flag is cleared. It is true only when no reel was flagged,
        // which happens when InitializeBoard restores a board.
        bool finishedAllReels = !reelSpinStates.Contains(true);
        reelSpinStates[index] = false;
        // True only when this call cleared the last flag: flags [F,F,T,F,F] with index 2 gives
        // finishedAllReels false, then no flag is left, so doneSpinning is true.
        bool doneSpinning = !finishedAllReels && !reelSpinStates.Contains(true);
        if (doneSpinning) {
            CheckPokerHand(ReelFeedbackQueue);
            CheckJokerBonus(ReelFeedbackQueue);
            if (HasMatches()) {
                StopHints();
                StartCoroutine("StartHints", hintSeconds);
            }
            if (ReelsFinishedSpinning != null)
                ReelsFinishedSpinning();
        }
        // Shown on every reel stop; poker and joker entries are added only on the final reel.
        feedbackDisplay.Show(ReelFeedbackQueue);
    }

    void CheckPokerHand(InGameFeedbackQueue feedbackQueue) {
        PokerHandData pokerHandData = new PokerHandData(State.ReelCards.Length);
        for (int i = 0; i < State.ReelCards.Length; i++) {
            // All five reel ranks go into the hand, including reels already used up.
            pokerHandData.addCard(i, State.ReelCards[i].Rank);
        }
        PokerPrizeData prize = pokerHandEvaluator.evaluateHand(pokerHandData, -1, Config.Payouts);
        if (prize != null) {
            // The amount comes from the payout table by hand type, not from the prize object; a
            // null prize means no hand and no award.
            int prizeAmount = Config.Payouts.GetPokerHandAmount(prize.Type);
            AwardCoins(prizeAmount);
            var feedbackData = new PokerHandInGameFeedbackData(prizeAmount, prize, 1f, Reels.GetCardsByIndex(prize.CardIndices));
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.PokerHand, feedbackData));
            EarnedPokerHand(feedbackData);
        }
    }

    void CheckJokerBonus(InGameFeedbackQueue feedbackQueue) {
        List<int> indices = new List<int>();
        for (int i = 0; i < State.ReelCards.Length; i++) {
            // Counts SuperWild reels whether or not they are used; for example, two jokers pay
            // GetJokerBonus(2), and a zero amount pays nothing.
            if (State.ReelCards[i].Rank == CardRank.SuperWild)
                indices.Add(i);
        }
        int prizeAmount = Config.Payouts.GetJokerBonus(indices.Count);
        if (prizeAmount > 0) {
            AwardCoins(prizeAmount);

            if (EarnedJokerBonus != null)
                EarnedJokerBonus(new JokerBonusPrizeData(indices.Count, prizeAmount));

            var feedbackData = new TextAndScoreInGameFeedbackData(prizeAmount, 1f, Reels.GetCardsByIndex(indices.ToArray()));
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.JokerBonus, feedbackData));
        }
    }

    public bool HasMatches() {
        // A matching phase lasts while any spun reel is still unused; CardClicked ends the phase
        // when this turns false.
        return State.ReelCards.Any(card => !card.Used && card.Rank != CardRank.None);
    }
    #endregion

    #region Check Line Clears
    private void UseReel(int index) {
        // Marked in the state first so StateChanged listeners see the updated value.
        State.ReelCards[index].Used = true;
        Reels.UseReel (index);
        if (StateChanged != null)
            StateChanged ();
    }

    IEnumerator finishedMatching() {
        if (!gameOver) {
            if (FinishedMatching != null)
                FinishedMatching();
            if (ReelFeedbackQueue != null) {
                // Waits one frame at a time until the reel feedback has finished playing before
                // hiding it.
                while (!ReelFeedbackQueue.Complete) {
                    yield return 0;
                }
                ReelFeedbackQueue.HideFeedback(immediate: false);
            }
        }
        // Runs even when the game is over, passing gameOver so the state manager can tell the two
        // cases apart.
        StartCoroutine(stateManager.FinishedMatching(gameOver));
    }

    private bool CardWorksForColumn(IEnumerable<CardState> column, CardRank rank) {
        // A SuperWild works for any column, even one with no unused cards left.
        return rank == CardRank.SuperWild || column.Any(card => !card.Used && rank == card.Rank);
    }

    #region Diagonal Utility Methods
    bool IsOnNwToSeDiagonal (int columnNumber, int rowNumber) {
        // With [column][row] indexing the main diagonal is where both indices are equal, e.g.
        // (2,2).
        return columnNumber == rowNumber;
    }

    bool IsOnSwToNeDiagonal (int columnNumber, int rowNumber) {
        // For example, column 1 row 3 lies on it, since 4 - 1 = 3.
        return (4 - columnNumber) == rowNumber;
    }
    #endregion

    #region Debug Utility Methods
    void removeFromArrayList (System.Collections.ArrayList list, int num) {
        if (list.Count > 0) {
            // Removes only the last occurrence of num; an empty list or a missing value leaves the
            // list unchanged.
            int lastIndex = list.LastIndexOf (num);
            if (lastIndex > -1)
                list.RemoveAt (lastIndex);
        }
    }

    void dumpBoard () {
        foreach(CardState[] column in State.BoardCards) {
            // Logs one line per column, so the output is the board transposed.
            Debug.Log(string.Join(", ", column.Select(x => x.Rank.ToString()).ToArray()));
        }
    }
    #endregion
    #endregion

    void CardClicked(BoardCardManager card) {
        if (startingUp) return;
        int column = card.Column;
        CardState cardState = State.BoardCards[column][card.Row];
        if (!cardState.Used) {
            // find matching reel
            int reelIndex = -1;
            // A reel still spinning or already used cannot be matched, even if its stored rank
            // equals the card.
            if (!reelSpinStates[column] && !State.ReelCards[column].Used && State.ReelCards[column].Rank == cardState.Rank) {
                reelIndex = column;
            } else {
                // any super wild is always allowed
                for (int i = 0; i < State.ReelCards.Length; i++) {
                    // Reels are scanned in ascending order and the SuperWild closest to the
                    // clicked column is kept. The scan stops when a later joker is not strictly
                    // closer, so ties go to the lower index. Column 2 with jokers at 0 and 4 picks
                    // 0; column 4 with jokers at 0 and 3 picks 3.
                    if (!reelSpinStates[i] && !State.ReelCards[i].Used && State.ReelCards[i].Rank == CardRank.SuperWild) {
                        if (reelIndex == -1 || Mathf.Abs(column - i) < Mathf.Abs(column - reelIndex)) {
                            reelIndex = i;
                        } else {
                            break;
                        }
                    }
                }
            }

            // Debug mode falls back to the card's own column reel whatever its rank or state.
            if (reelIndex == -1 && DebugAllMatchMode) {
                reelIndex = column;
            }
            if (reelIndex != -1) {
                StopHints();

                // The card is marked used before winnings are computed, because the line, pattern
                // and full-card checks must see it as used.
                cardState.Used = true;
                card.Used = true;
                UseReel(reelIndex);
                // Incremented before GetMatchWinnings, so the first match of a spin gets
                // SuccessiveIndex 1.
                State.MatchesThisSpin++;

                MatchWinnings winnings = GetMatchWinnings(card);
                EarnedMatchWinnings(winnings);
                ApplyMatchWinnings(winnings);

                if (!HasMatches()) {
                    // The successive-match count restarts for the next spin once no reel is
                    // usable.
                    State.MatchesThisSpin = 0;
                    StartCoroutine(finishedMatching());
                } else {
                    StopHints();
                    StartCoroutine("StartHints", hintSeconds);
                }
            }
        }
    }

    public void ForceHints() {
        // Zero delay, but StartHints still waits for the feedback display to empty.
        StartCoroutine("StartHints", 0);
    }

    /// <summary>
    /// Always started by name so that StopCoroutine("StartHints") in StopHints can cancel it.
    /// </summary>
    IEnumerator StartHints(float delay) {
        while (!feedbackDisplay.Empty) {
            yield return 0;
        }
        yield return new WaitForSeconds(delay);
        bool hasSuperWild = false;
        foreach(CardState card in State.ReelCards) {
            if (!card.Used && card.Rank == CardRank.SuperWild) {
                hasSuperWild = true;
                break;
            }
        }

        foreach (RowColumn coord in AllCoords()) {
            var card = State.BoardCards[coord.Column][coord.Row];
            if (!card.Used) {
                // With any unused SuperWild every unused card glows; otherwise only cards equal to
                // their own column's unused reel rank.
                if (hasSuperWild || (!State.ReelCards[coord.Column].Used && State.ReelCards[coord.Column].Rank == card.Rank)) {
                    GetCardObjectAt(coord).GetComponent<BoardCardManager>().StartGlow();
                }
            }
        }
    }

    void StopHints() {
        StopCoroutine("StartHints");
        foreach (BoardCardManager cardManager in CardObjects(AllCoords()).ComponentsIn<BoardCardManager>()) {
            cardManager.StopGlow();
        }
    }
    #region State Queries
    public bool CompletedFullCard() {
        // True only when every one of the 25 cells is used.
        return !State.BoardCards.Any(column => column.Any(card => !card.Used));
    }

    public bool AreGoalsMet() {
        // True when no pattern cell is unused, so a pattern with no cells counts as met.
        return !CardStates(CurrentBoardPattern.GetPatternCoords(coordinates)).Any(x => !x.Used);
    }

    public void ShowWinFeedback() {
        // Only the win is set, so ApplyMatchWinnings queues just the Win feedback, sets gameOver
        // and starts GameWon.
        MatchWinnings winnings = new MatchWinnings();
        winnings.win = CreateWinFeedbackData();
        EarnedMatchWinnings(winnings);
        ApplyMatchWinnings(winnings);
    }

    WinInGameFeedbackData CreateWinFeedbackData()
    {
        return new WinInGameFeedbackData()
        {
            LevelTier = GetCurrentTierIndex()
        };
    }

    int GetCurrentTierIndex()
    {
        PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
        int numLevelsCompleted = progression.GetNumCompletedLevels(progression.currentDeck.deckName);
        int tierloadingIndex = 0;
        // levelTiers holds the number of levels in each tier; the first tier whose running total
        // exceeds the completed count is returned. With tiers [3,5,4] and 4 completed: 3 is not
        // above 4, but 8 is, so the result is 1; 12 or more completed gives the last index, 2.
        for (int i = 0; i < progression.currentDeck.levelTiers.Length; i++)
        {
            tierloadingIndex += progression.currentDeck.levelTiers[i];
            if (numLevelsCompleted < tierloadingIndex)
                return i;
        }
        return progression.currentDeck.levelTiers.Length - 1;
	}
    #endregion

    #region Winnings and feedback
    MatchWinnings GetMatchWinnings(BoardCardManager card) {
        MatchWinnings winnings = new MatchWinnings();

        int columnNumber = card.Column;
        int rowNumber = card.Row;

        List<ClearedLine> clearedLines = new List<ClearedLine>();

        // Every match earns a single-match entry, even when a line clear replaces its feedback
        // later.
        winnings.singleMatch = new SingleMatchInGameFeedbackData(card, Config.Payouts.MatchAmount, CoinMultiplier);
        winnings.singleMatch.SuccessiveIndex = State.MatchesThisSpin;

        if (useLines) {
            // check if column is cleared
            if (!HasUnusedCards(CardStates(ColumnCoords(columnNumber, 0, 5)))) {
                ClearedLine clearedColumn = new ClearedLine(
                    CardObjects(ColumnCoords(columnNumber, 0, rowNumber).Reverse()),
                    CardObjects(ColumnCoords(columnNumber, rowNumber + 1, 5)));
                clearedLines.Add(clearedColumn);
            }

            // check if row is cleared
            if (!HasUnusedCards(CardStates(RowCoords(rowNumber, 0, 5)))) {
                ClearedLine clearedRow = new ClearedLine(
                    CardObjects(RowCoords(rowNumber, 0, columnNumber).Reverse()),
                    CardObjects(RowCoords(rowNumber, columnNumber + 1, 5)));
                clearedLines.Add(clearedRow);
            }

            // check if NW-SE diagonal is cleared
            if (IsOnNwToSeDiagonal(columnNumber, rowNumber) && !HasUnusedCards(CardStates(DiagonalCoords(true, 0, 5)))) {
                ClearedLine clearedDiagonal = new ClearedLine(
                    CardObjects(DiagonalCoords(true, 0, columnNumber).Reverse()),
                    CardObjects(DiagonalCoords(true, columnNumber + 1, 5)));
                clearedLines.Add(clearedDiagonal);
            }

            // check if SW-NE diagonal is cleared
            if (IsOnSwToNeDiagonal (columnNumber, rowNumber) && !HasUnusedCards(CardStates(DiagonalCoords(false, 0, 5)))) {
                ClearedLine clearedDiagonal = new ClearedLine(
                    CardObjects(DiagonalCoords(false, 0, columnNumber).Reverse()),
                    CardObjects(DiagonalCoords(false, columnNumber + 1, 5)));
                clearedLines.Add(clearedDiagonal);
            }
        }

        // calculate pattern
        bool completedFullCard = CompletedFullCard();
        if (!displayedPatternFeedback && AreGoalsMet()) {
            var progression = PlayerSingleton.Get<PlayerProgression>();
            // levelsCompleted is treated as 0 when no round has ever been won.
            var levelsCompleted = progression.TotalRoundsWon == 0 ? 0 : progression.GetTotalNumCompletedLevels();
            var shouldActivateHotMode = !completedFullCard && levelsCompleted >= 2;
            winnings.pattern = new PatternInGameFeedbackData
            {
                Amount = Config.Payouts.PatternClearAmount,
                Cards = CardObjects(CurrentBoardPattern.GetPatternCoords(coordinates)),
                ActivateHotMode = shouldActivateHotMode
            };
            displayedPatternFeedback = true;
            // With fewer than two levels completed, meeting the pattern also wins the game.
            if (levelsCompleted < 2) {
                winnings.win = CreateWinFeedbackData();
            }
        }

        // calculate full card bonus
        if (CompletedFullCard()) {
            // A full card always wins. The CardObjects method itself is passed as a
            // coordinate-to-object lookup.
            winnings.fullCard = new FullCardInGameFeedbackData(Config.Payouts.BoardClearAmount,
                CardObjects);
            winnings.win = CreateWinFeedbackData();
        }

        // calculate cleared lines, if any
        int lineClearCount = Config.Payouts.GetLineClearAmount(clearedLines.Count);
        if (lineClearCount > 0) {
            //make a line clear InGameFeedback
            winnings.lines = new LineClearInGameFeedbackData(
                lineClearCount, CoinMultiplier,
                columns[columnNumber].GetComponent<ColumnManager>().Cards[rowNumber].gameObject,
                clearedLines);
            winnings.lines.SuccessiveIndex = State.MatchesThisSpin;
        }

        return winnings;
    }

    void ApplyMatchWinnings(MatchWinnings winnings)
    {
        InGameFeedbackQueue feedbackQueue = new InGameFeedbackQueue();

        if (winnings.lines != null)
        {
            // A line clear replaces the single-match feedback; only one of the two is queued.
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.LineClear, winnings.lines));
        }
        else if (winnings.singleMatch != null)
        {
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.SingleMatch, winnings.singleMatch));
        }

        if (winnings.pattern != null)
        {
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.Pattern, winnings.pattern));
        }
        if (winnings.fullCard != null)
        {
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.FullCard, winnings.fullCard));
        }
        if (winnings.win != null)
        {
            feedbackQueue.Add(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.Win, winnings.win));
            // Setting gameOver here makes finishedMatching skip its non-final path and makes
            // Completed true.
            gameOver = true;
        }

        int totalCoins = winnings.TotalCoins;
        if (totalCoins > 0) {
            AwardCoins(totalCoins);
        }

        feedbackDisplay.Show(feedbackQueue);

        if (winnings.win != null) {
            // GameWon starts only after the queue is handed to the display, so the win follows the
            // other feedback.
            stateManager.StartCoroutine(stateManager.GameWon());
        }
    }

    IEnumerator WaitForStartupFeedback() {
        // Waits at least one frame before checking the display.
        do {
            yield return 0;
        } while (!feedbackDisplay.Empty);
        stateManager.activateButtons(false, false);
    }
#endregion

    #region Board Coordinate System
    void AllocateCoordinates() {
        coordinates = new RowColumn[5][];
        for (int c = 0; c < 5; c++) {
            coordinates[c] = new RowColumn[5];
            for (int r = 0; r < 5; r++) {
                coordinates[c][r] = new RowColumn(row: r, column: c);
            }
        }
    }

    public IEnumerable<RowColumn> AllCoords() {
        // Column-major: all five rows of column 0 come first, then column 1, and so on.
        for (int c = 0; c < 5; c++) {
            for (int r = 0; r < 5; r++) {
                yield return coordinates[c][r];
            }
        }
    }

    public IEnumerable<RowColumn> PatternCoords() {
        if (CurrentBoardPattern != null) {
            return CurrentBoardPattern.GetPatternCoords(coordinates);
        }
        else {
            // An empty list when no pattern is set, so callers can enumerate without a null check.
            return new List<RowColumn>();
        }
    }

    /// <summary>
    /// start and end bound the column index (end exclusive) along the given row.
    /// </summary>
    IEnumerable<RowColumn> RowCoords(int row, int start = 0, int end = 5) {
        for (int c = start; c < end; c++) {
            yield return coordinates[c][row];
        }
    }

    /// <summary>
    /// start and end bound the row index (end exclusive) within the given column.
    /// </summary>
    IEnumerable<RowColumn> ColumnCoords(int column, int start = 0, int end = 5) {
        for (int r = start; r < end; r++) {
            yield return coordinates[column][r];
        }
    }

    // The general pattern here is that the start is inclusive, and the end is exclusive.
    // For reasons found in the sections above, "nwToSe = true" gives diagonals going from
    // top-left to bottom-right.
    IEnumerable<RowColumn> DiagonalCoords(bool nwToSe, int start = 0, int end = 5) {
        for (int i = start; i < end; i++) {
            // i acts as the column; the SW-NE case pairs column i with row 4 - i.
            yield return nwToSe ? coordinates[i][i] : coordinates[i][4-i];
        }
    }
    #endregion

    #region Helpers to look up data on objects from coordinates
    public IEnumerable<CardState> CardStates(IEnumerable<RowColumn> coords) {
        foreach (RowColumn coord in coords) {
            yield return GetCardStateAt(coord);
        }
    }

    public IEnumerable<GameObject> CardObjects(IEnumerable<RowColumn> coords) {
        foreach (RowColumn coord in coords) {
            yield return GetCardObjectAt(coord);
        }
    }

    public CardState GetCardStateAt(RowColumn coord) {
        return State.BoardCards[coord.Column][coord.Row];
    }

    public GameObject GetCardObjectAt(RowColumn coord) {
        // Finds the ColumnManager again on every call, then takes the card at the row index.
        return columns[coord.Column].GetComponent<ColumnManager>().Cards[coord.Row].gameObject;
    }

    private bool HasUnusedCards (IEnumerable<CardState> cards) {
        return cards.Any(card => !card.Used);
    }
    #endregion

    #region Other helper methods
    private void AwardCoins(int amount)
    {
        // All coin awards go through this single event.
        CoinsAwarded(amount);
    }
    #endregion
}
