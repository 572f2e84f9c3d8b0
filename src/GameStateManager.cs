/*
 * Runs one round of the card-slot game screen. It loads or creates the persisted GameState, sets
 * up the board and the spin counter, and turns board events into coin, spin, stat and achievement
 * bookkeeping. The round ends either by crediting coins and advancing progression, or by recording
 * a loss. Screen transition messages drive the lifecycle: OnScreenTransitionIn records the round,
 * initializes the state and subscribes handlers, and OnScreenTransitionOut records a quit if the
 * round is unfinished, clears the state and unsubscribes. Spins are free while
 * State.RemainingSpins is non-negative; past that, they come from State.ExtraSpins, which are
 * bought with coins or granted through W2E banners. Each state change ends in OnStateChanged,
 * which folds elapsed time into the state and marks it for persistence.
 */
using ZenteNix.GameServices;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GameStateManager : MonoBehaviour
{
  /// <summary>
  /// Maps each banner state to a configured BannerController and routes showing and hiding through
  /// the shared BannerManager. AddListeners and RemoveListeners fetch all six states, so each state
  /// needs an entry whenever Banners is assigned.
  /// </summary>
  [Serializable]
  public class BannerCollection
  {
    [Serializable]
    public class StateEntry
    {
      public State State;
      public BannerController Banner;
    }

    /// <summary>
    /// The Pre and Post variants are chosen by whether board.AreGoalsMet() is true at the moment a
    /// banner is picked.
    /// </summary>
    public enum State
    {
      PreWinPaid,
      PostWinPaid,
      PreWinW2E,
      PostWinW2E,
      PreWinCashOut,
      PostWinCashOut,
    }

    public BannerManager Manager;
    public StateEntry[] Entries;

    public BannerController GetBanner(State state)
    {
      // When several entries share a state, the first in array order wins; with no match the
      // result is null.
      var entry = Entries.FirstOrDefault(x => x.State == state);
      return entry != null ? entry.Banner : null;
    }

    /// <summary>
    /// Returns the banner that was shown. When no entry exists for the state, it returns null and
    /// leaves the manager untouched.
    /// </summary>
    public BannerController Show(State state)
    {
      var banner = GetBanner(state);
      if (banner != null)
      {
        Manager.ShowBanner(banner);
        return banner;
      }

      return null;
    }

    public void Hide()
    {
      // Delegates to HideTop, so only the banner the manager treats as topmost is hidden.
      Manager.HideTop();
    }
  }

  /// <summary>
  /// Remote config key for a pattern's base spin count, filled with the pattern name in
  /// GetStartingSpins.
  /// </summary>
  private static readonly string STARTING_SPINS_SERVER_KEY_FORMAT = "StartingSpins.{0}";
  /// <summary>
  /// Remote config key for an additive spin adjustment, filled with the current deck index and the
  /// number of levels completed in that deck.
  /// </summary>
  private static readonly string STARTING_SPINS_DELTA_SERVER_KEY_FORMAT = "StartingSpinsDelta.{0}.{1}";

  public SpinCostConfigVO SpinCostConfig;
  public SpinButtonController spinButtons;
  public BoardManager board;
  public BuyCoinsDialogController coinsDialog;
  public GameObject settingsDialog;
  public SpinMachine SpinMachine;
  public SpinManager spinManager;
  public string postGameSceneName;
  public string cardSelectionScreenName;
  public InGameFeedbackMapping feedbackMapping;
  public InGameFeedbackDisplay feedbackDisplay;
  public FTUEDialogs FTUEDialogs;
  public Button[] RestartButtons;
  public CoinAmountDisplay SessionCoinsDisplay;
  public Collider2D MenuButton;
  public BannerCollection Banners;

  /// <summary>
  /// Null between ClearExistingState and the next InitializeGame. Most handlers read it without a
  /// check, so they must only run while listeners are attached.
  /// </summary>
  public GameState State { get; private set; }
  /// <summary>
  /// Invoked by Restart only on the losing path, right after the loss animation coroutine starts.
  /// </summary>
  public Action Restarted { get; set; }

  /// <summary>
  /// Set in InitializeGame from GetStartingSpins; State.RemainingSpins is clamped to it there.
  /// </summary>
  public int StartingSpins { get; private set; }
  /// <summary>
  /// Spins the player can still take: free ones left plus bought or W2E extras. Example:
  /// RemainingSpins -4 and ExtraSpins 5 give 1.
  /// </summary>
  public int AdjustedSpins
  {
    get
    {
      return State.RemainingSpins + State.ExtraSpins;
    }
  }
  /// <summary>
  /// RemainingSpins drops below zero once free spins run out, so this is the number of spins taken
  /// past the free allowance. Example: RemainingSpins -3 gives 3. While free spins remain, the
  /// value is zero or negative.
  /// </summary>
  public int PaidSpinsUsed
  {
    get
    {
      return -1 * State.RemainingSpins;
    }
  }
  /// <summary>
  /// Counts free and extra spins alike because Spin decrements RemainingSpins on every spin.
  /// Example: StartingSpins 20 and RemainingSpins -3 give 23.
  /// </summary>
  public int SpinsUsed
  {
    get
    {
      return StartingSpins - State.RemainingSpins;
    }
  }

  /// <summary>
  /// Assigned from outside this class; on screen exit it receives OnScreenTransitionOut via
  /// SendMessage when present.
  /// </summary>
  public GameObject PatternCompleteEffect { get; set; }

  /// <summary>
  /// Wall-clock moment up to which elapsed time has been folded into State.SecondsElapsed.
  /// InitializeGame and each OnStateChanged reset it.
  /// </summary>
  private DateTime lastTimeCheckpoint;

  // The below is a hack to prevent the player from going through W2E twice, which can happen if they buy a bundle already under the hood (either using an iOS VC or through the settings menu) instead of using the banner dialogs. We added a property for tracking if we should show the W2E banner, that is changed to false when the purchase is successful. Obviously that didn't work if the purchase was made outside of this flow.
  // To fully solve this, we'd need the On Success flow to detect if they can still afford another spin bundle, and if so, prompt them with one last dialog asking if they actually wanted to add more spins (and if so, use the progressive currency amount that would be required - and if not, exit out normally).
  // I decided for the time being, rather than implement the above, to just have a bool to bypass W2E after a subsequent sequence of no matches. We can test that this doesn't break W2E for non-win states.
  private bool bypassW2E = false;

  /// <summary>
  /// Coin packs implied by spins past the free allowance, excluding W2E grants, rounded up.
  /// Example: RemainingSpins -12, W2ESpins 3 and SpinPackSize 5 give ceil(9 / 5) = 2. This count
  /// sets the progressive pack price in OnPaidClicked and in the out-of-spins banner choice.
  /// </summary>
  public int TotalDesperateBuys
  {
    get
    {
      return (int)Mathf.Ceil(Mathf.Max(0, PaidSpinsUsed - State.W2ESpins) / (float)SpinCostConfig.SpinPackSize);
    }
  }

  /// <summary>
  /// Looked up on every access rather than cached.
  /// </summary>
  private FTUE FTUE { get { return PlayerSingleton.Instance.GetComponent<FTUE>(); } }

  /// <summary>
  /// Order matters here. RecordRoundPlayed bumps ThisSession.RoundsPlayed before InitializeGame may
  /// report it in recordStartStats. Listeners attach only after InitializeGame has set State, which
  /// the handlers read.
  /// </summary>
  void OnScreenTransitionIn()
  {
    // DontRequireReceiver lets the board ignore the message when it has no handler for it.
    board.gameObject.SendMessage("OnScreenTransitionIn", SendMessageOptions.DontRequireReceiver);
    spinButtons.Reset();
    SessionCoinsDisplay.ResetDisplay();
    // The menu stays disabled until the transition finishes; OnScreenTransitionInFinished turns it
    // back on.
    MenuButton.enabled = false;
    RecordRoundPlayed();
    InitializeGame();
    AddListeners();
  }

  void OnScreenTransitionInFinished()
  {
    board.gameObject.SendMessage("OnScreenTransitionInFinished", SendMessageOptions.DontRequireReceiver);
    MenuButton.enabled = true;
    // Pairs with InitializeGame, which hides the counter at 0 for an untouched round. Here the
    // full count is revealed with no delay, but only once the player has won at least one round.
    if (State.RemainingSpins == StartingSpins && PlayerSingleton.Get<PlayerProgression>().TotalRoundsWon > 0)
    {
      RevealSpins(AdjustedSpins, 0f);
    }
  }

  /// <summary>
  /// Queues a SpinReveal feedback that animates the spin manager up to newAdjustedSpins. The
  /// default of -1 leaves the delay to the feedback itself.
  /// </summary>
  void RevealSpins(int newAdjustedSpins, float delay = -1)
  {
    feedbackDisplay.Show(feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.SpinReveal, new SpinRevealInGameFeedbackData()
    {
      SpinManager = spinManager,
      NewAdjustedSpins = newAdjustedSpins,
      Delay = delay // < 0 means the value isn't set.
    }));
  }

  void RecordRoundTime()
  {
    // Adds the time since the last checkpoint that OnStateChanged has not yet folded in, so the
    // total covers the whole round, including earlier sessions of a resumed round.
    Stats.Count((float)(DateTime.Now - lastTimeCheckpoint).TotalSeconds + State.SecondsElapsed, new[] {
      CommonTaxonomy.GAMEPLAY, "round_time", CommonTaxonomy.CurrentDeckID, CommonTaxonomy.CurrentDeckStar
    });
  }

  // Differs from other round_start Stats, in that this occurs every time the user gets to the main game screen (even if they exit and come back).
  void RecordRoundPlayed()
  {
    PlayerStatistics playerStats = PlayerSingleton.Get<PlayerStatistics>();
    var actions = playerStats.ActionsBySession;
    // With no session actions recorded yet, only the session round counter is bumped.
    if (actions.Count > 0)
    {
      actions[actions.Count - 1].PlayedRound = true;
      // The edited list is assigned back through the property after its last entry is changed.
      playerStats.ActionsBySession = actions;
    }
    PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed++;
  }

  /// <summary>
  /// Called by InitializeGame only for a freshly created round, after TotalRoundsStarted has been
  /// incremented, so the coin bucket below uses the new count.
  /// </summary>
  void recordStartStats()
  {
    PlayerProgression pastProgression = PlayerSingleton.Get<PlayerProgression>();
    string deckID = CommonTaxonomy.CurrentDeckID;
    int coins = PlayerSingleton.Instance.GetComponent<CoinPurse>().Coins;
    int totalRoundsStarted = pastProgression.TotalRoundsStarted;
    int numCompletedLevels = pastProgression.GetTotalNumCompletedLevels();
    int roundsPlayed = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
    // A deck with at least one consecutive loss marks this round as a replay.
    bool replay = pastProgression.GetConsecutiveLosses(pastProgression.currentDeck.deckName) > 0;
    // For players with 1 to 4 completed levels, an FTUE stat names the round about to be played,
    // once per flag. Example: 2 completed levels give the flag TrackedFTUERound3Start and the stat
    // round3-play-clicked.
    if (numCompletedLevels < 5 && numCompletedLevels > 0)
    {
      string flag = "TrackedFTUERound" + (numCompletedLevels + 1) + "Start";
      if (!PlayerSingleton.Get<SeenFlags>().HasSeen(flag))
      {
        PlayerSingleton.Get<SeenFlags>().MarkSeen(flag);
        PlayerSingleton.Get<FTUE>().RecordStat("round" + (numCompletedLevels + 1) + "-play-clicked");
      }
    }

    Stats.Count(new string[] { CommonTaxonomy.GAMEPLAY, "round", "started", deckID, CommonTaxonomy.CurrentDeckStar });

    DralaNia.Count("round_start", roundsPlayed.ToString(),
      null, replay ? "1" : "0",
      DralaNia.StandardLevelFields
        .AddInl("round_id", roundsPlayed)
        .AddInl("replay", replay)
        .AddInl("unlock_method", "advance"));

    SwrveManager.Count("round_started", SwrveManager.StandardLevelFields);

    // Groups rounds into buckets of 200, capped at 50: rounds 1 to 200 are group_1, round 201 is
    // group_2, and round 10001 onward is group_50. The round label is zero-padded to five digits,
    // so 42 becomes round_00042.
    Stats.Count(coins, new[] {
      CommonTaxonomy.ECONOMY,
      "coins_at_start",
      "group_" + Mathf.Min(50, (int)((totalRoundsStarted - 1) / 200f) + 1),
      "round_" + string.Format("{0:D5}", totalRoundsStarted),
    });
  }

  /// <summary>
  /// Quit stats run before ClearExistingState because they read State. GameWon has already cleared
  /// the state, so a won round is not recorded as a quit here.
  /// </summary>
  void OnScreenTransitionOut()
  {
    board.gameObject.SendMessage("OnScreenTransitionOut", SendMessageOptions.DontRequireReceiver);
    if (State != null && !State.Won)
    {
      recordQuitStats();
    }
    ClearExistingState();
    hideButtons();
    hideDialogs();
    SessionCoinsDisplay.StopPulse(true);
    RemoveListeners();
    ClearFTUEFlags();
    if (PatternCompleteEffect != null)
    {
      PatternCompleteEffect.SendMessage("OnScreenTransitionOut");
    }
  }

  /// <summary>
  /// Every subscription here needs a matching removal in RemoveListeners, or handlers would fire
  /// twice on the next visit. GetBanner results are used without a null check, so all six banner
  /// states must be configured when Banners is set.
  /// </summary>
  void AddListeners()
  {
    board.StateChanged += OnStateChanged;
    board.CoinsAwarded += OnCoinsAwarded;
    board.ReelsFinishedSpinning += OnReelsFinishedSpinning;
    board.EarnedMatchWinnings += OnEarnedMatchWinnings;
    board.EarnedPokerHand += OnEarnedPokerHand;
    board.EarnedJokerBonus += OnEarnedJokerBonus;
    board.MatchCountReported += OnMatchCountReported;
    // Button subscriptions are skipped when spinButtons is not assigned.
    if (spinButtons != null)
    {
      spinButtons.SpinClicked += OnSpinClicked;
      spinButtons.PaidClicked += OnPaidClicked;
      spinButtons.W2ESucceeded += OnW2ESucceeded;
      spinButtons.W2EFailed += OnW2EFailed;
      spinButtons.QuitClicked += Quit;
    }

    if (Banners != null)
    {
      // Pre Win - Paid.
      var paidBanner = Banners.GetBanner(BannerCollection.State.PreWinPaid);
      // Buying from the paid banner takes the same path as the paid button. Declining moves on to
      // the cash-out banner for the same goal state.
      paidBanner.PrimaryCompleted += OnPaidClicked;
      paidBanner.SecondaryCompleted += OnPreWinPaidFailed;

      // Post Win - Paid.
      var postPaidBanner = Banners.GetBanner(BannerCollection.State.PostWinPaid);
      postPaidBanner.PrimaryCompleted += OnPaidClicked;
      postPaidBanner.SecondaryCompleted += OnPostWinPaidFailed;

      // Pre Win - W2E.
      var w2eBanner = Banners.GetBanner(BannerCollection.State.PreWinW2E);
      // Both W2E banners share handlers: success grants the W2E pack, and failure falls back to
      // the paid offer.
      w2eBanner.PrimaryCompleted += OnW2ESucceeded;
      w2eBanner.SecondaryCompleted += OnW2EFailed;

      // Post Win - W2E.
      var postW2EBanner = Banners.GetBanner(BannerCollection.State.PostWinW2E);
      postW2EBanner.PrimaryCompleted += OnW2ESucceeded;
      postW2EBanner.SecondaryCompleted += OnW2EFailed;

      // Pre Win - CashOut.
      var cashOutBanner = Banners.GetBanner(BannerCollection.State.PreWinCashOut);
      // Cashing out ends the round through Restart; cancelling only hides the banner.
      cashOutBanner.PrimaryCompleted += OnCashOut;
      cashOutBanner.SecondaryCompleted += OnCashOutCanceled;

      // Post Win - CashOut.
      var postCashOutBanner = Banners.GetBanner(BannerCollection.State.PostWinCashOut);
      postCashOutBanner.PrimaryCompleted += OnCashOut;
      postCashOutBanner.SecondaryCompleted += OnCashOutCanceled;
    }
    // Every restart button funnels into Restart.
    foreach (Button button in RestartButtons)
    {
      button.ButtonClicked += Restart;
    }
  }

  /// <summary>
  /// Mirror of AddListeners; the two must stay in step, member for member.
  /// </summary>
  void RemoveListeners()
  {
    board.StateChanged -= OnStateChanged;
    board.CoinsAwarded -= OnCoinsAwarded;
    board.ReelsFinishedSpinning -= OnReelsFinishedSpinning;
    board.EarnedMatchWinnings -= OnEarnedMatchWinnings;
    board.EarnedPokerHand -= OnEarnedPokerHand;
    board.EarnedJokerBonus -= OnEarnedJokerBonus;
    board.MatchCountReported -= OnMatchCountReported;
    if (spinButtons != null)
    {
      spinButtons.SpinClicked -= OnSpinClicked;
      spinButtons.PaidClicked -= OnPaidClicked;
      spinButtons.W2ESucceeded -= OnW2ESucceeded;
      spinButtons.W2EFailed -= OnW2EFailed;
      spinButtons.QuitClicked -= Quit;
    }

    if (Banners != null)
    {
      // Pre Win - Paid.
      var paidBanner = Banners.GetBanner(BannerCollection.State.PreWinPaid);
      paidBanner.PrimaryCompleted -= OnPaidClicked;
      paidBanner.SecondaryCompleted -= OnPreWinPaidFailed;

      // Post Win - Paid.
      var postPaidBanner = Banners.GetBanner(BannerCollection.State.PostWinPaid);
      postPaidBanner.PrimaryCompleted -= OnPaidClicked;
      postPaidBanner.SecondaryCompleted -= OnPostWinPaidFailed;

      // Pre Win - W2E.
      var w2eBanner = Banners.GetBanner(BannerCollection.State.PreWinW2E);
      w2eBanner.PrimaryCompleted -= OnW2ESucceeded;
      w2eBanner.SecondaryCompleted -= OnW2EFailed;

      // Post Win - W2E.
      var postW2EBanner = Banners.GetBanner(BannerCollection.State.PostWinW2E);
      postW2EBanner.PrimaryCompleted -= OnW2ESucceeded;
      postW2EBanner.SecondaryCompleted -= OnW2EFailed;

      // Pre Win - CashOut.
      var cashOutBanner = Banners.GetBanner(BannerCollection.State.PreWinCashOut);
      cashOutBanner.PrimaryCompleted -= OnCashOut;
      cashOutBanner.SecondaryCompleted -= OnCashOutCanceled;

      // Post Win - CashOut.
      var postCashOutBanner = Banners.GetBanner(BannerCollection.State.PostWinCashOut);
      postCashOutBanner.PrimaryCompleted -= OnCashOut;
      postCashOutBanner.SecondaryCompleted -= OnCashOutCanceled;
    }
    foreach (Button button in RestartButtons)
    {
      button.ButtonClicked -= Restart;
    }
  }

  /// <summary>
  /// When goals are already met, a restart counts as cashing out a win: it reports the spins used
  /// and plays the win feedback instead of ending the round as a loss.
  /// </summary>
  void Restart()
  {
    if (board.AreGoalsMet())
    {
      Stats.Count(SpinsUsed, new[] {
        CommonTaxonomy.GAMEPLAY,
        "round",
        "cash_out",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      board.ShowWinFeedback();
      return;
    }

    // On the loss path, stats come first. The coin loss animation and scene change then run as a
    // coroutine, while Restarted fires at once.
    recordRestartStats();
    StartCoroutine(AnimateLoss());
    if (Restarted != null)
    {
      Restarted();
    }
  }

  /// <summary>
  /// Changes to the card selector scene only after the session coin loss animation completes.
  /// </summary>
  IEnumerator AnimateLoss()
  {
    yield return StartCoroutine(SessionCoinsDisplay.AnimateLoss());
    performTransition("CardSelector");
  }

  void recordRestartStats()
  {
    PlayerSingleton.Get<PlayerStatistics>().TotalRestarts++;
    string deckID = CommonTaxonomy.CurrentDeckID;
    Stats.Count(SpinsUsed, new[] {
      CommonTaxonomy.GAMEPLAY,
      "round",
      "end_game",
      deckID,
      CommonTaxonomy.CurrentDeckStar
    });
    // Round time is reported here for a loss, as recordWinStats does for a win.
    RecordRoundTime();
  }

  /// <summary>
  /// Needs a TransitionTo receiver on this GameObject; without SendMessage options, Unity logs an
  /// error when none exists.
  /// </summary>
  void performTransition(string sceneName)
  {
    SendMessage("TransitionTo", sceneName); // Defined in ScreenManager.cs.
  }

  /// <summary>
  /// Defers the scene change until every doober has finished, polled once per frame by
  /// waitForDependencies.
  /// </summary>
  IEnumerator performTransitionAndWait(string sceneName)
  {
    yield return StartCoroutine(waitForDependencies());
    performTransition(sceneName);
  }

  IEnumerator waitForDependencies()
  {
    var dooberManager = DooberManagerSingleton.Instance.GetComponent<DooberManager>();
    while (dooberManager.hasDoobers())
    {
      yield return null;
    }
  }

  /// <summary>
  /// The Won flag guards the win stats, so repeated calls record them once. The method then waits
  /// for all queued feedback to finish before it credits State.Coins to the purse, clears the saved
  /// round, advances progression and leaves for the card selection screen.
  /// </summary>
  public IEnumerator GameWon()
  {
    // Spin buttons stop responding for the rest of the win sequence.
    SetButtonInteractivity(false);
    if (!State.Won)
    {
      State.Won = true;
      OnStateChanged();
      recordWinStats();
    }

    while (!feedbackDisplay.Empty)
    {
      yield return 0;
    }

    // Coins collected during the round reach the purse only here, after the feedback queue drains.
    PlayerSingleton.Get<CoinPurse>().ModifyModelCoins(State.Coins, false);

    if (State.Coins >= 2000)
    {
      GameServices.Instance.ReportAchievement("ach_2000_coins", 1, 1);
    }

    // After ClearExistingState, State is null; nothing later in this method reads it.
    ClearExistingState();
    MarkLevelAsComplete();

    performTransition(cardSelectionScreenName);
  }

  /// <summary>
  /// Runs before MarkLevelAsComplete, so the level counts read here are those from before this win.
  /// Consecutive losses are cleared last, after recordRoundEndedStats has used them for the replay
  /// flag.
  /// </summary>
  void recordWinStats()
  {
    TrackSessionCoins(State.RoundStats);
    PlayerProgression playerProgression = PlayerSingleton.Get<PlayerProgression>();
    int totalCompletedLevels = playerProgression.GetTotalNumCompletedLevels();
    // Example: 2 total completed levels record round3-complete.
    if (totalCompletedLevels < 5)
    {
      PlayerSingleton.Get<FTUE>().RecordStat("round" + (totalCompletedLevels + 1) + "-complete");
    }
    RecordRoundTime();
    recordRoundEndedStats(true);
    playerProgression.ClearConsecutiveLosses(playerProgression.currentDeck.deckName);
  }

  /// <summary>
  /// The loss is added after the round-end stats, so the replay flag reflects only the earlier
  /// losses.
  /// </summary>
  void recordQuitStats()
  {
    recordRoundEndedStats(false);
    PlayerProgression playerProgression = PlayerSingleton.Get<PlayerProgression>();
    playerProgression.IncrementConsecutiveLosses(playerProgression.currentDeck.deckName);
  }

  void recordRoundEndedStats(bool won)
  {
    int roundsPlayed = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;

    PlayerProgression playerProgression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
    bool replay = playerProgression.GetConsecutiveLosses(playerProgression.currentDeck.deckName) > 0;
    string achievement = "-";
    string gameplayEnded = "exit";
    // Counts the cards still unused across the whole board; zero on a win means a full card.
    int cardsLeft = board.CardStates(board.AllCoords()).Count(x => !x.Used);
    bool fullCard = won && cardsLeft == 0;
    if (won)
    {
      int totalCompletedLevels = playerProgression.GetNumCompletedLevels(playerProgression.currentDeck.deckName);
      string[] achievementFormats = { "-", "deck_{0}_silver", "deck_{0}_gold" };
      // Subtracts each tier size from the pre-win level count; the tier where the count lands on
      // exactly -1 is the one this win completes. Example: tiers {3, 3, 3} and 5 completed levels
      // give 2 after the first tier and -1 after the second, so deck index 0 yields deck_1_silver.
      // Completing the first tier yields "-", because that format has no placeholder.
      for (int i = 0; i < playerProgression.currentDeck.levelTiers.Length; i++)
      {

        totalCompletedLevels -= playerProgression.currentDeck.levelTiers[i];
        if (totalCompletedLevels == -1)
        {
          achievement = string.Format(achievementFormats[i],
            playerProgression.GetDeckIndex(playerProgression.currentDeck) + 1);
          break;
        }
      }
      gameplayEnded = fullCard ? "full_card" : "pattern_complete";
    }

    // spin_more divides bought extras by the pack size with integer division, then adds W2ESpins
    // as a raw spin count. Example: ExtraSpins 13, W2ESpins 3 and pack size 5 give 2 + 3 = 5.
    DralaNia.Count("round_end", roundsPlayed.ToString(),
      won ? "1" : "0", replay ? "1" : "0",
      DralaNia.StandardLevelFields
      .AddInl("round_id", roundsPlayed)
      .AddInl("play_status", won)
      .AddInl("replay", replay)
      .AddInl("pattern_complete", won)
      .AddInl("coins_spent", State.RoundStats.CoinsSpent)
      .AddInl("achievement", achievement)
      .AddInl("coins_rewarded", State.Coins)
      .AddInl("spin_more", (State.ExtraSpins - State.W2ESpins) / SpinCostConfig.SpinPackSize + State.W2ESpins)
      .AddInl("exit_type", gameplayEnded)
      .AddInl("spins", SpinsUsed)
      .AddInl("hot_mode", State.RoundStats.ActivatedHotMode)
      .AddInl("full_card", fullCard)
      .AddInl("cards_left", cardsLeft)
      );

    SwrveManager.Count("round_ended",
                       SwrveManager.StandardLevelFields.AddInl("spins", string.Format("{0:D3}", SpinsUsed)));

    // Track possible last changes to poker hand stats and report to game services.
    PlayerStatistics playerStats = PlayerSingleton.Get<PlayerStatistics>();
    // This round's counts are added to the lifetime totals in PlayerStatistics. Poker counts are
    // keyed by enum name, and a missing key starts from 0.
    System.Collections.IDictionary pokerCounts = playerStats.PokerHandCounts;
    System.Collections.Generic.IList<int> lineCounts = playerStats.LineClearCounts;
    for (int i = 0; i < State.RoundStats.PokerHandCounts.Length; i++)
    {
      if (State.RoundStats.PokerHandCounts[i] > 0)
      {
        // The array index is the PokerHandType value, which is why HandleVersionDiscrepencies pads
        // the array to the enum's length.
        PokerHandType type = (PokerHandType)i;
        string name = type.ToString();
        int currentCount = (int)(pokerCounts[name] ?? 0) + State.RoundStats.PokerHandCounts[i];
        pokerCounts[name] = currentCount;
        playerStats.MarkDirty();
        switch (type)
        {
          case PokerHandType.Straight:
            GameServices.Instance.ReportScore("lb_poker_straight", currentCount);
            break;
          case PokerHandType.FullHouse:
            GameServices.Instance.ReportScore("lb_poker_fullhouse", currentCount);
            break;
          case PokerHandType.FourOfAKind:
            GameServices.Instance.ReportScore("lb_poker_4oak", currentCount);
            break;
          default:
            break;
        }
      }
    }
    // Index i counts clears of i + 1 lines at once, so indices 2 and 3 feed the triple and quad
    // leaderboards.
    for (int i = 0; i < 4; i++)
    {
      if (State.RoundStats.LineCounts[i] > 0)
      {
        int currentCount = lineCounts[i] + State.RoundStats.LineCounts[i];
        lineCounts[i] = currentCount;
        playerStats.MarkDirty();
        switch (i)
        {
          case 2:
            GameServices.Instance.ReportScore("lb_slingo_triple", currentCount);
            break;
          case 3:
            GameServices.Instance.ReportScore("lb_slingo_quad", currentCount);
            break;
          default:
            break;
        }
      }
    }

    // Coins spent on packs are reported only when the round spent any.
    if (State.RoundStats.CoinsSpent > 0)
    {
      Stats.Count(State.RoundStats.CoinsSpent, new[] { CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_OUT, "paid_spin" });
    }
  }

  /// <summary>
  /// The saved state is loaded and padded first, and the deck is selected from its DeckIndex before
  /// GetCurrentBoardPattern and GetStartingSpins read progression.currentDeck.
  /// </summary>
  public void InitializeGame()
  {
    lastTimeCheckpoint = DateTime.Now;
    State = GetExistingGameState();
    HandleVersionDiscrepencies();
    PlayerProgression playerProgression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
    playerProgression.SetCurrentDeckByIndex(State.DeckIndex);
    board.InitializeBoard(State.BoardState, GetCurrentBoardPattern(playerProgression), State.Won);

    StartingSpins = GetStartingSpins(playerProgression);
    // Lowers a persisted count that exceeds the current starting spins; counts at or below it,
    // including negative ones, pass through unchanged.
    State.RemainingSpins = Mathf.Min(State.RemainingSpins, StartingSpins);

    int numCompletedLevels = playerProgression.GetTotalNumCompletedLevels();
    // The pulse hint starts at the fourth completed level and applies only while neither the
    // pattern nor the full card is done.
    spinManager.PulseEnabled = numCompletedLevels >= 4 && !board.CompletedFullCard() && !board.AreGoalsMet();
    // An untouched round after the first completed level starts with the counter hidden at 0, for
    // OnScreenTransitionInFinished to reveal. Otherwise the counter shows the current
    // AdjustedSpins at once.
    if (State.RemainingSpins == StartingSpins && numCompletedLevels > 0)
    {
      spinManager.Reset(0);
      spinManager.Hide(true);
    }
    else
    {
      spinManager.Reset(AdjustedSpins);
      spinManager.SetAsInactive();
    }

    UpdateCoinMultiplier();

    if (SessionCoinsDisplay != null)
    {
      SessionCoinsDisplay.Amount = State.Coins;
    }

    // HasLoadedState tells a resumed round from a new one; only a new one counts as started.
    if (!PlayerSingleton.Instance.GetComponent<PersistentGameState>().HasLoadedState)
    {
      playerProgression.IncrementTotalRoundsStarted();
      recordStartStats();
    }

    // Persists the state, whether it is new or has just been clamped.
    OnStateChanged();
  }

  /// <summary>
  /// Returns the round held by PersistentGameState, or builds a fresh one with full starting spins
  /// and an initialized board. The fresh one is registered there, so later calls return the same
  /// object.
  /// </summary>
  GameState GetExistingGameState()
  {
    PersistentGameState persistRoot = PlayerSingleton.Instance.GetComponent<PersistentGameState>();
    if (persistRoot.CurrentState != null)
    {
      return persistRoot.CurrentState;
    }

    GameState gameState = new GameState();
    PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
    gameState.DeckIndex = progression.CurrentDeckIndex;
    gameState.RemainingSpins = GetStartingSpins(PlayerSingleton.Get<PlayerProgression>());
    gameState.SecondsElapsed = 0f;
    gameState.Won = false;
    gameState.Coins = 0;
    gameState.RoundStats = new RoundStats();

    gameState.BoardState = new BoardState();
    board.InitializeState(gameState.BoardState);

    persistRoot.CurrentState = gameState;
    return gameState;
  }

  /// <summary>
  /// Once every level in the deck's tiers is done, the deck's completed pattern is used. Otherwise
  /// NextPatternIndex is clamped to the last entry of PatternOrder. Example: 4 patterns and
  /// NextPatternIndex 6 give index 3.
  /// </summary>
  BoardPattern GetCurrentBoardPattern(PlayerProgression progression)
  {
    int numCompletedLevels = progression.GetNumCompletedLevels(progression.currentDeck.deckName);
    int totalNumLevels = progression.currentDeck.levelTiers.Sum();

    return (numCompletedLevels >= totalNumLevels) ?
            progression.CompletedDeckPattern :
            progression.PatternOrder[Mathf.Min(progression.NextPatternIndex, progression.PatternOrder.Length - 1)];
  }

  // Note that when a round is resumed, it is the starting spins from the previous session, not the spins awarded per our current config.
  int GetStartingSpins(PlayerProgression progression)
  {
    // A server value of -1 means no override, and the pattern default is used; the delta defaults
    // to 0. Example: DefaultNumSpins 20, no override and a delta of 3 give 23.
    RuntimeConfiguration runtimeConfiguration = PlayerSingleton.Get<RuntimeConfiguration>();
    BoardPattern pattern = GetCurrentBoardPattern(progression);
    string serverKey = string.Format(STARTING_SPINS_SERVER_KEY_FORMAT, pattern.name);
    int serverStartingSpins = runtimeConfiguration.GetIntValue(serverKey, -1);
    string deltaKey = string.Format(STARTING_SPINS_DELTA_SERVER_KEY_FORMAT, progression.CurrentDeckIndex, progression.GetNumCompletedLevels(progression.currentDeck.deckName));
    int startingSpinBase = serverStartingSpins == -1 ? pattern.DefaultNumSpins : serverStartingSpins;
    return startingSpinBase + runtimeConfiguration.GetIntValue(deltaKey, 0);
  }

  void HandleVersionDiscrepencies()
  {
    // Between builds 27 and 33, we add the PokerHandType.Five - this causes persisted stats to indicate we've seen index-out-of-bounds errors (because the in-game value has one less index than the poker type configurations array).
    int expectedPokerHandLength = System.Enum.GetValues(typeof(PokerHandType)).Length;
    // A null array becomes a zeroed one of full length. A shorter array is copied into a zeroed
    // full-length array, keeping its counts. A longer one is left as is.
    State.RoundStats.PokerHandCounts =
      State.RoundStats.PokerHandCounts ?? new int[expectedPokerHandLength];
    if (State.RoundStats.PokerHandCounts.Length < expectedPokerHandLength)
    {
      // Copy the existing array values into the new, larger one.
      int[] replacement = new int[expectedPokerHandLength];
      System.Array.Copy(State.RoundStats.PokerHandCounts, replacement, State.RoundStats.PokerHandCounts.Length);
      State.RoundStats.PokerHandCounts = replacement;
    }
  }

  /// <summary>
  /// Drops both the local reference and the persisted round, so the next InitializeGame starts a
  /// new round.
  /// </summary>
  void ClearExistingState()
  {
    State = null;
    PlayerSingleton.Instance.GetComponent<PersistentGameState>().ClearState();
  }

  /// <summary>
  /// Doobers are collected before leaving. The round's own state is handled by
  /// OnScreenTransitionOut when the screen changes.
  /// </summary>
  void Quit()
  {
    DooberManagerSingleton.Instance.GetComponent<DooberManager>().CollectDoobers(true);
    performTransition(cardSelectionScreenName);
  }

  public IEnumerator FinishedMatching(bool gameOver)
  {
    // The snapshot of cards left when free spins reach exactly zero is taken once per round. Its
    // flag lives in the persisted RoundStats, so a resumed round does not repeat it.
    if (State.RemainingSpins == 0 && !State.RoundStats.RecordedFreeStats)
    {
      TrackRemainingCards();
      State.RoundStats.RecordedFreeStats = true;
    }

    TrackSpinCount();
    OnStateChanged();
    // Buttons return only after any feedback that blocks spinning has cleared; on game over they
    // stay hidden.
    if (!gameOver)
    {
      while (feedbackDisplay.BlockingSpin)
      {
        yield return 0;
      }
      activateButtons();
    }
  }

  /// <summary>
  /// Only sets the button state; gameWon is not used.
  /// </summary>
  public void InitializeButtons(bool hasMatches, bool gameWon)
  {
    flipButtons(hasMatches);
  }

  public void activateButtons(bool hasMatches = false, bool gameWon = false)
  {
    // Special case FTUE Paid Spins. This is mostly handled with better pick'em, but this is a backup for if that ever fails.
    if (AdjustedSpins == 0 && FTUE.StepIsReady(FTUEStep.PaidSpinsIntro)
        && PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() == 3 && State != null && !State.Won && FTUEDialogs != null)
    {
      Dialog dialog = FTUEDialogs.ShowDialog(FTUEStep.PaidSpinsIntro);
      if (dialog)
      {
        dialog.DialogClosed += () => FTUE.MarkAsComplete(FTUEStep.PaidSpinsIntro);
      }
    }

    showButtons(hasMatches);
  }

  /// <summary>
  /// Shows the spin buttons when flipButtons allows it, and hides them otherwise; by then
  /// flipButtons may have put up a paid or W2E banner.
  /// </summary>
  public void showButtons(bool hasMatches = false)
  {
    if (flipButtons(hasMatches))
    {
      spinButtons.ShowCurrentState();
    }
    else
    {
      hideButtons();
    }
  }

  // This function needs to return whether we should show the buttons or not.
  public bool flipButtons(bool hasMatches, bool skipW2E = false)
  {
    bool shouldShowButtons = false;
    // While matches are still pending, one more spin is counted, so a player at 0 is not yet
    // treated as out. Example: AdjustedSpins 0 with matches gives 1 and takes the free branch.
    int spinsToCheck = hasMatches ? AdjustedSpins + 1 : AdjustedSpins;
    // A won round shows the free state; no out-of-spins banner is offered.
    if (State.Won)
    {
      spinButtons.FlipToState(SpinButtonController.State.Free);
    }
    else if (spinsToCheck <= 0)
    {
      SwrveManager.Count("outofspins", null);
      FlipToPaidOptions(skipW2E);
    }
    else
    {
      spinButtons.FlipToState(SpinButtonController.State.Free);
      shouldShowButtons = true;
    }

    // Override for now in case there are any cases where W2E isn't prompted (e.g. last chance). I don't believe this should happen.
    if (hasMatches)
    {
      shouldShowButtons = false;
    }

    return shouldShowButtons;
  }

  public void hideButtons()
  {
    spinManager.SetAsInactive();
    spinButtons.HideCurrentState();
  }

  public void SetButtonInteractivity(bool interactive)
  {
    spinButtons.Interactive = interactive;
  }

  /// <summary>
  /// The settings dialog is closed via SendMessage only when it is active.
  /// </summary>
  void hideDialogs()
  {
    coinsDialog.Hide();
    if (settingsDialog.activeSelf)
    {
      settingsDialog.SendMessage("HideDialog");
    }
  }

  void OnReelsFinishedSpinning()
  {
    // Jokers seen are counted only on free spins.
    if (State.RemainingSpins >= 0)
    {
      State.RoundStats.SeenJokers += State.BoardState.ReelCards.Count(x => x.Rank == CardRank.SuperWild);
    }

    // With no matches, NoMatches finishes the spin from here.
    if (!board.HasMatches())
    {
      StartCoroutine(NoMatches());
    }
  }

  IEnumerator NoMatches()
  {
    // Unless the board is already complete, waits for the reel feedback to finish and hides it
    // before finishing the spin as not game over.
    if (!board.Completed)
    {
      while (!board.ReelFeedbackQueue.Complete)
      {
        yield return 0;
      }

      board.ReelFeedbackQueue.HideFeedback();
    }
    StartCoroutine(FinishedMatching(false));
  }

  void OnSpinClicked()
  {
    // Ignored when no spins are left; the banner flow covers that case.
    if (AdjustedSpins > 0)
    {
      Spin();
    }
  }

  void OnPaidClicked()
  {
    // The price rises with the number of packs already bought. The banner is hidden before the
    // spend, so on a shortfall NotEnoughCoins takes over the screen.
    int spinCost = SpinCostConfig.GetProgressiveSpinPackCost(TotalDesperateBuys);
    Banners.Hide();
    if (TrySpend(spinCost))
    {
      int round = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
      Stats.Count(new[] {
        CommonTaxonomy.GAMEPLAY,
        "desperate_buy_count",
        board.AreGoalsMet() ? "for_full_card" : "for_pattern",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });

      DralaNia.Count("more_spins",
                        DralaNia.StandardLevelFields.AddInl("spins", string.Format("{0:D3}", SpinsUsed))
      );
      DralaNia.Count("currency_spend", round.ToString(),
              "coins", spinCost.ToString(),
              DralaNia.StandardLevelFields
        .AddInl("round_id", round)
        .AddInl("currency_name", "coins")
        .AddInl("quantity", spinCost)
        .AddInl("entitlement_name", "extra_spins")
      );

      SwrveManager.Count("more_spins",
                        SwrveManager.StandardLevelFields.AddInl("spins", string.Format("{0:D3}", SpinsUsed))
      );

      // Tops AdjustedSpins up to exactly one pack rather than adding a whole pack. Example: pack
      // size 5 and AdjustedSpins 0 add 5 to ExtraSpins; AdjustedSpins 1 adds 4.
      State.ExtraSpins += SpinCostConfig.SpinPackSize - AdjustedSpins;

      State.RoundStats.CoinsSpent += spinCost;

      OnStateChanged();

      // Buttons reappear only after the spin reveal feedback finishes.
      StartCoroutine(ShowButtonsAfterSpinReveal());
    }
  }

  /// <summary>
  /// Declining a paid pack before a win offers the pre-win cash out.
  /// </summary>
  void OnPreWinPaidFailed()
  {
    Banners.Show(BannerCollection.State.PreWinCashOut);
  }

  void OnPostWinPaidFailed()
  {
    // Show post win cash out banner.
    Banners.Show(BannerCollection.State.PostWinCashOut);
  }

  void OnW2ESucceeded()
  {
    Banners.Hide();
    Stats.Count(new[] {
      CommonTaxonomy.GAMEPLAY,
      "w2e_count",
      board.AreGoalsMet() ? "for_full_card" : "for_pattern",
      CommonTaxonomy.CurrentDeckID,
      CommonTaxonomy.CurrentDeckStar
    });

    // Like the paid path, this tops AdjustedSpins up to W2ESpinPackSize. Recording the same amount
    // in W2ESpins keeps these spins out of TotalDesperateBuys and lets W2ESpins / W2ESpinPackSize
    // count redemptions. Example: pack size 3 and AdjustedSpins 0 add 3 to both.
    int adjustment = SpinCostConfig.W2ESpinPackSize - AdjustedSpins;

    State.ExtraSpins += adjustment;
    State.W2ESpins += adjustment;

    OnStateChanged();
    StartCoroutine(ShowButtonsAfterSpinReveal());
  }

  /// <summary>
  /// Passing skipW2E to flipButtons keeps FlipToPaidOptions from offering W2E again, so the paid
  /// banner comes up instead.
  /// </summary>
  void OnW2EFailed()
  {
    Banners.Hide();

    // We are in "none left" state and a W2E failed. So show the buttons again.
    flipButtons(false, true);
  }

  /// <summary>
  /// Goes through Restart, which treats a met goal as a win and anything else as a loss.
  /// </summary>
  void OnCashOut()
  {
    Restart();
  }

  void OnCashOutCanceled()
  {
    Banners.Hide();
  }

  IEnumerator ShowButtonsAfterSpinReveal()
  {
    // The free state is set before the reveal, so the buttons shown afterwards are the spin
    // buttons. The 0.3-second delay is passed to the reveal feedback.
    spinButtons.FlipToState(SpinButtonController.State.Free);
    RevealSpins(AdjustedSpins, 0.3f);
    while (!feedbackDisplay.Empty)
    {
      yield return 0;
    }
    spinButtons.ShowCurrentState();
  }

  void Spin()
  {
    // StartSpin receives the counts from before this spin. RemainingSpins is decremented
    // afterwards even when extras pay for the spin, which is what pushes it below zero.
    spinManager.Spin(AdjustedSpins);
    hideButtons();
    board.StartSpin(SpinsUsed, State.RemainingSpins, State.ExtraSpins);
    State.RemainingSpins--;
    OnStateChanged();
  }

  /// <summary>
  /// Checks the balance, then deducts. On a shortfall nothing is deducted, the out-of-coins flow
  /// starts, and the result is false.
  /// </summary>
  bool TrySpend(int cost)
  {
    CoinPurse coinPurse = PlayerSingleton.Get<CoinPurse>();
    if (coinPurse.Coins < cost)
    {
      StartCoroutine(NotEnoughCoins());
      return false;
    }
    coinPurse.ModifyModelCoins(-1 * cost);
    return true;
  }

  IEnumerator NotEnoughCoins()
  {
    // Plays the spin machine's need-coins feedback and then the NoCoins feedback, each once the
    // queue is empty, before opening the coin shop.
    if (this.SpinMachine != null)
    {
      this.SpinMachine.NeedCoins(this.feedbackDisplay);
    }

    while (!feedbackDisplay.Empty)
    {
      yield return 0;
    }
    IFeedback noCoinsFeedback = feedbackMapping.InstantiateByType(InGameFeedback.FeedbackType.NoCoins, new NoCoinsInGameFeedbackData());
    feedbackDisplay.Show(noCoinsFeedback);

    while (!feedbackDisplay.Empty)
    {
      yield return 0;
    }
    Stats.Count(new[] {
      CommonTaxonomy.UI_ACTIONS,
      "buy_coins_screen",
      "open",
      "auto",
      "desp_buy"
    });
    // With InGameW2E.ShowAfterBuyDialog on, W2E is offered when the shop closes. Otherwise
    // bypassW2E makes the next FlipToPaidOptions skip W2E once.
    if (PlayerSingleton.Get<RuntimeConfiguration>().GetBoolValue("InGameW2E.ShowAfterBuyDialog", false))
    {
      coinsDialog.DialogClosed += OnOutOfCoinsBuyDialogClosed;
    }
    else
    {
      bypassW2E = true;
    }
    coinsDialog.Show(false); // Bypass one "none left" iteration of W2E.
    noCoinsFeedback.HideFeedback();
    // Rebuilds the buttons, so a player who is out of spins is shown an out-of-spins banner again.
    activateButtons();
  }

  void OnOutOfCoinsBuyDialogClosed()
  {
    // Unsubscribes first, so each shop visit offers W2E at most once. The eligibility test below
    // matches FlipToPaidOptions, except that it ignores skipW2E, bypassW2E and ShowAfterBuyDialog.
    coinsDialog.DialogClosed -= OnOutOfCoinsBuyDialogClosed;
    int placeholderTotalDesperateBuys = TotalDesperateBuys;
    int placeholderSpinCost = SpinCostConfig.GetProgressiveSpinPackCost(TotalDesperateBuys);
    int coins = PlayerSingleton.Get<CoinPurse>().Coins;

    RuntimeConfiguration runtimeConfiguration = PlayerSingleton.Get<RuntimeConfiguration>();
    int minimumCompletedLevels = runtimeConfiguration.GetIntValue("InGameW2E.MinimumCompletedLevels");
    int minimumDesperateBuys = runtimeConfiguration.GetIntValue("InGameW2E.MinimumDesperateBuys");
    int maximumCount = runtimeConfiguration.GetIntValue("InGameW2E.MaximumCount", -1);
    int totalBonusRedemptions = State.W2ESpins / SpinCostConfig.W2ESpinPackSize;
    // Completed levels must reach at least 4 even if config asks for fewer, and a maximumCount of
    // -1 means unlimited redemptions.
    bool w2eEnabled = runtimeConfiguration.GetBoolValue("InGameW2E.Enabled") && coins < placeholderSpinCost &&
      PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() >= Mathf.Max(4, minimumCompletedLevels) &&
      placeholderTotalDesperateBuys >= minimumDesperateBuys &&
      (maximumCount == -1 || totalBonusRedemptions < maximumCount);

    if (w2eEnabled)
    {
      Banners.Hide();

      bool inGoalState = board.AreGoalsMet();
      // Show W2E post win dialog.
      BannerCollection.State w2eState =
        inGoalState ? BannerCollection.State.PostWinW2E : BannerCollection.State.PreWinW2E;

      W2EBannerController w2eBanner = Banners.GetBanner(w2eState) as W2EBannerController;

      if (w2eBanner != null)
      {
        string reason;
        // Ad availability and its reason are reported to Stats.
        w2eEnabled = IncentivizedAdManager.Instance.IsAdAvailable(w2eBanner.W2ELocation, out reason);
        Stats.Count(new string[] { CommonTaxonomy.ADS,
                                                                CommonTaxonomy.W2E, w2eBanner.W2ELocation,
                                                                w2eEnabled ? "available" : "unavailable", reason }); ;
      }

      Banners.Show(w2eState);
    }
  }

  void MarkLevelAsComplete()
  {
    PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
    // Progression tracking runs only when ModifyNumCompletedLevels returns true; rounds won are
    // counted either way.
    if (progression.ModifyNumCompletedLevels(progression.currentDeck.deckName, 1))
    {
      int numCompletedLevels = progression.GetNumCompletedLevels(progression.currentDeck.deckName);
      // numCompletedLevels - 1 is the zero-based index of the level just completed.
      int completionTier = PlayerProgression.GetTierIndex(progression.currentDeck, numCompletedLevels - 1);
      string completionTierName = PlayerProgression.GetTierName(progression.currentDeck, numCompletedLevels - 1);
      var GHTrackingProperties = DralaNia.StandardLevelFields.AddInl("ringo", numCompletedLevels);
      var SwrveTrackingProperties = SwrveManager.StandardLevelFields.AddInl("ringo", numCompletedLevels.ToString("D2"));
      DralaNia.Count("ringo_earned", GHTrackingProperties);
      SwrveManager.Count("ringo_earned", SwrveTrackingProperties);
      DralaNia.Count(string.Format("Deck{0}_{1}", progression.CurrentDeckIndex + 1, completionTierName), GHTrackingProperties);
      SwrveManager.Count(string.Format("Deck{0}_{1}", progression.CurrentDeckIndex + 1, completionTierName), SwrveTrackingProperties);
      Stats.Count(new[] {
        CommonTaxonomy.PROGRESSION,
        "star_earned",
        CommonTaxonomy.CurrentDeckID,
        "star_" + numCompletedLevels.ToString("D5")
      });
      if (numCompletedLevels == progression.TotalLevels)
      {
        Stats.Count(new[] { CommonTaxonomy.PROGRESSION, "end_of_content_reached" });
      }

      // Tier indices 1 to 3 map to the bronze, silver and gold quests.
      DailyQuests.Instance.ReportProgress(
        new[] { DailyQuests.QuestType.BronzeRingos, DailyQuests.QuestType.SilverRingos, DailyQuests.QuestType.GoldRingos }[(int)completionTier - 1],
        1
      );

      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.Levels);

      // Wraps around PatternOrder. Example: with 4 patterns, index 3 moves to 0.
      progression.NextPatternIndex = (progression.NextPatternIndex + 1) % progression.PatternOrder.Length;
    }

    progression.IncrementTotalRoundsWon();
  }

  /// <summary>
  /// Folds elapsed wall time into SecondsElapsed and moves the checkpoint, so no interval is
  /// counted twice. It then flags the persisted state for saving. State must be non-null.
  /// </summary>
  void OnStateChanged()
  {
    State.SecondsElapsed += (float)(DateTime.Now - lastTimeCheckpoint).TotalSeconds;
    lastTimeCheckpoint = DateTime.Now;
    PlayerSingleton.Instance.GetComponent<PersistentGameState>().MarkDirty();
  }

  void OnCoinsAwarded(int amount)
  {
    // Award amounts collect in the round state; the purse is credited only in GameWon.
    State.Coins += amount;
    OnStateChanged();
  }

  void OnEarnedMatchWinnings(MatchWinnings winnings)
  {
    // One winnings event can carry several parts, and each non-null part is tracked on its own.
    if (winnings.win != null || winnings.pattern != null)
    {
      spinManager.PulseEnabled = false;
    }
    if (winnings.pattern != null)
    {
      string spins = string.Format("{0:D3}", SpinsUsed);
      Stats.Count(SpinsUsed, new[] {
        CommonTaxonomy.GAMEPLAY,
        "round",
        "pattern_complete",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      DralaNia.Count("pattern_complete", DralaNia.StandardLevelFields.AddInl("spins", spins));
      SwrveManager.Count("pattern_complete", SwrveManager.StandardLevelFields.AddInl("spins", spins));

      if (winnings.pattern.ActivateHotMode)
      {
        State.RoundStats.ActivatedHotMode = true;
        Stats.Count(SpinsUsed, new[] {
          CommonTaxonomy.GAMEPLAY,
          "round",
          "hot_mode",
          CommonTaxonomy.CurrentDeckID,
          CommonTaxonomy.CurrentDeckStar
        });
        DralaNia.Count("hot_mode", DralaNia.StandardLevelFields.AddInl("spins", spins));
        SwrveManager.Count("hot_mode", SwrveManager.StandardLevelFields.AddInl("spins", spins));
      }

      Stats.Count(SpinsUsed, new [] {
        CommonTaxonomy.GAMEPLAY,
        "completion_tracking",
        "pattern_spins_to_win",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      // Snapshots of W2E spins and desperate buys at pattern completion let the full-card branch
      // report only what came after.
      State.RoundStats.PatternW2Es = State.W2ESpins;
      Stats.Count(State.RoundStats.PatternW2Es, new[] {
        CommonTaxonomy.GAMEPLAY,
        "w2e",
        "on_pattern",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      State.RoundStats.PatternDesperateBuys = TotalDesperateBuys;
      Stats.Count(State.RoundStats.PatternDesperateBuys, new[] {
        CommonTaxonomy.GAMEPLAY,
        "desperate_buy",
        "on_pattern",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      if (PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() == 2 &&
        !PlayerSingleton.Get<SeenFlags>().HasSeen("TrackedFTUEHotModeActivated"))
      {
        PlayerSingleton.Get<SeenFlags>().MarkSeen("TrackedFTUEHotModeActivated");
        PlayerSingleton.Get<FTUE>().RecordStat("round3-hot-mode-activated");
      }
      GameServices.Instance.ReportEventProgress("evt_pattern_complete", 1);
    }

    if (winnings.fullCard != null)
    {
      string spins = string.Format("{0:D3}", SpinsUsed);
      Stats.Count(SpinsUsed, new[] {
        CommonTaxonomy.GAMEPLAY,
        "round",
        "full_card",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      DralaNia.Count("full_card", DralaNia.StandardLevelFields.AddInl("spins", spins));
      SwrveManager.Count("full_card", SwrveManager.StandardLevelFields.AddInl("spins", spins));

      Stats.Count(SpinsUsed, new [] {
        CommonTaxonomy.GAMEPLAY,
        "completion_tracking",
        "full_card_spins_to_win",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      int W2Es = (State.W2ESpins - State.RoundStats.PatternW2Es);
      Stats.Count(W2Es, new[] {
        CommonTaxonomy.GAMEPLAY,
        "w2e",
        "on_full_card",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });
      int DesperateBuys = (TotalDesperateBuys - State.RoundStats.PatternDesperateBuys);
      Stats.Count(DesperateBuys, new[] {
        CommonTaxonomy.GAMEPLAY,
        "desperate_buy",
        "on_full_card",
        CommonTaxonomy.CurrentDeckID,
        CommonTaxonomy.CurrentDeckStar
      });

      // PaidSpinsUsed <= 0 means free spins never ran out this round.
      if (PaidSpinsUsed <= 0 && PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() > 3)
      {
        GameServices.Instance.ReportAchievement("ach_full_card", 1, 1);
      }
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.FullCards);
      GameServices.Instance.ReportEventProgress("evt_full_card", 1);
    }

    // Spins still unused at the win are attached to the win payload with the per-spin award.
    if (winnings.win != null && AdjustedSpins > 0)
    {
      winnings.win.SpinManager = spinManager;
      winnings.win.UnusedSpins = AdjustedSpins;
      winnings.win.UnusedSpinAmount = SpinCostConfig.UnusedSpinAward;
    }

    // Coins count as free or paid by whether RemainingSpins has gone below zero.
    bool isFree = State.RemainingSpins >= 0;

    if (winnings.lines != null)
    {
      string lineString = string.Empty;
      // Any clear count other than 2, 3 or 4 is tracked as a single clear.
      switch (winnings.lines.clearedLines.Count)
      {
        case 4:
          lineString = "quad";
          DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.QuadrupleSlingos);
          GameServices.Instance.ReportEventProgress("evt_quadruple_slingo", 1);
          break;
        case 3:
          lineString = "triple";
          DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.TripleSlingos);
          GameServices.Instance.ReportEventProgress("evt_triple_slingo", 1);
          break;
        case 2:
          lineString = "double";
          DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.DoubleSlingos);
          GameServices.Instance.ReportEventProgress("evt_double_slingo", 1);
          break;
        default:
          lineString = "single";
          DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.Slingos);
          GameServices.Instance.ReportEventProgress("evt_slingo", 1);
          break;
      }
      Stats.Count(new[] {
        CommonTaxonomy.GAMEPLAY,
        "match_tracking",
        lineString,
        string.Format("{0:D3}", SpinsUsed)
      });
      // The LineCounts index is the number of cleared lines minus one.
      State.RoundStats.LineCounts[winnings.lines.clearedLines.Count - 1]++;
      // At most one achievement is checked per event, and each test requires the current clear
      // size, so the counter it reads has just been incremented. The double and single
      // achievements also need SpinsUsed to be at most 8 and 5.
      if (State.RoundStats.LineCounts[3] >= 1 && winnings.lines.clearedLines.Count == 4)
      {
        GameServices.Instance.ReportAchievement("ach_quad", 1, 1);
      }
      else if (State.RoundStats.LineCounts[2] >= 2 && winnings.lines.clearedLines.Count == 3)
      {
        GameServices.Instance.ReportAchievement("ach_2_triples", 1, 1);
      }
      else if (State.RoundStats.LineCounts[1] >= 1 && SpinsUsed <= 8 && winnings.lines.clearedLines.Count == 2)
      {
        GameServices.Instance.ReportAchievement("ach_double_slingo", 1, 1);
      }
      else if (State.RoundStats.LineCounts[0] >= 1 && SpinsUsed <= 5 && winnings.lines.clearedLines.Count == 1)
      {
        GameServices.Instance.ReportAchievement("ach_single_slingo", 1, 1);
      }
    }
    else
    {
      Stats.Count(new[] {
        CommonTaxonomy.GAMEPLAY,
        "match_tracking",
        "match",
        string.Format("{0:D3}", SpinsUsed)
      });
    }

    if (isFree)
    {
      // A single match is counted only when no lines were cleared. Multiplied amounts are rounded
      // up: 15 coins at 1.5 give 23.
      if (winnings.singleMatch != null && winnings.lines == null)
      {
        State.RoundStats.FreeCoinsEarnedByMatches += (int)Mathf.Ceil(winnings.singleMatch.Coins * winnings.singleMatch.Multiplier);
      }
      if (winnings.lines != null)
      {
        State.RoundStats.FreeCoinsEarnedByMatches += (int)Mathf.Ceil(winnings.lines.amount * winnings.lines.Multiplier);
      }
      if (winnings.pattern != null)
      {
        State.RoundStats.FreeCoinsEarnedByPattern += winnings.PatternCoins;
      }
      if (winnings.fullCard != null)
      {
        State.RoundStats.FreeCoinsEarnedByFullCard += winnings.FullCardCoins;
      }
      if (winnings.win != null)
      {
        State.RoundStats.FreeCoinsEarnedByUnusedSpins += winnings.WinCoins;
      }
    }
    else
    {
      if (winnings.singleMatch != null && winnings.lines == null)
      {
        State.RoundStats.PaidCoinsEarnedByMatches += (int)Mathf.Ceil(winnings.singleMatch.Coins * winnings.singleMatch.Multiplier);
      }
      if (winnings.lines != null)
      {
        State.RoundStats.PaidCoinsEarnedByMatches += (int)Mathf.Ceil(winnings.lines.amount * winnings.lines.Multiplier);
      }
      if (winnings.pattern != null)
      {
        State.RoundStats.PaidCoinsEarnedByPattern += winnings.PatternCoins;
      }
      if (winnings.fullCard != null)
      {
        State.RoundStats.PaidCoinsEarnedByFullCard += winnings.FullCardCoins;
      }
      if (winnings.win != null)
      {
        State.RoundStats.PaidCoinsEarnedByUnusedSpins += winnings.WinCoins;
      }
    }
    if (winnings.singleMatch != null)
    {
      State.RoundStats.MatchesThisSpin++;
    }

    OnStateChanged();
    // Once the goals are met, the board multiplier doubles from here on.
    UpdateCoinMultiplier();
  }

  void OnEarnedPokerHand(PokerHandInGameFeedbackData feedbackData)
  {
    Stats.Count(new[] {
      CommonTaxonomy.GAMEPLAY,
      "poker_hand_tracking",
      feedbackData.PokerData.Type.ToString(),
      string.Format("{0:D3}", SpinsUsed)
    });
    // Indexed by enum value, which relies on the padding done in HandleVersionDiscrepencies.
    State.RoundStats.PokerHandCounts[((int)feedbackData.PokerData.Type)]++;
    int feedbackWinnings = (int)Mathf.Ceil(feedbackData.Amount * feedbackData.Multiplier);
    if (State.RemainingSpins >= 0)
    {
      State.RoundStats.FreeCoinsEarnedByPokerHands += feedbackWinnings;
    }
    else
    {
      State.RoundStats.PaidCoinsEarnedByPokerHands += feedbackWinnings;
    }

    if (feedbackData.PokerData.Type == PokerHandType.FourOfAKind)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.BigPokerWins);
      GameServices.Instance.ReportAchievement("ach_4oak", 1, 1);
    }
    else if (feedbackData.PokerData.Type == PokerHandType.ThreeOfAKind)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.ThreeOfAKinds);
      GameServices.Instance.ReportEventProgress("evt_poker_threeofakind", 1);
    }
    else if (feedbackData.PokerData.Type == PokerHandType.Straight)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.BigPokerWins);
      GameServices.Instance.ReportAchievement("ach_straight", 1, 1);
    }
    else if (feedbackData.PokerData.Type == PokerHandType.FullHouse)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.BigPokerWins);
      GameServices.Instance.ReportAchievement("ach_full_house", 1, 1);
      GameServices.Instance.ReportEventProgress("evt_poker_fullhouse", 1);
    }
    else if (feedbackData.PokerData.Type == PokerHandType.TwoPair)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.TwoPairs);
      GameServices.Instance.ReportEventProgress("evt_poker_twopair", 1);
    }
    else if (feedbackData.PokerData.Type == PokerHandType.FiveOfAKind)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.BigPokerWins);
    }
  }

  void OnEarnedJokerBonus(JokerBonusPrizeData jokerBonus)
  {
    string jokerBonusType;
    // Counts other than 4 or 5 are labelled three.
    switch (jokerBonus.JokerCount)
    {
      case 5:
        jokerBonusType = "five";
        break;
      case 4:
        jokerBonusType = "four";
        break;
      default:
        jokerBonusType = "three";
        break;
    }

    Stats.Count(new[]
    {
      CommonTaxonomy.GAMEPLAY,
      "joker_bonus_tracking",
      jokerBonusType,
      string.Format("{0:D3}", SpinsUsed)
    });

    if (jokerBonus.JokerCount >= 3)
    {
      DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.BigPokerWins);
      GameServices.Instance.ReportAchievement("ach_3_joker_bonus", 1, 1);
    }
  }

  void OnMatchCountReported(int matchCount)
  {
    // Five no-match reports in a row earn the achievement. Any match resets the streak, which is
    // kept in the persisted state.
    if (matchCount == 0)
    {
      Stats.Count(new[] {
        CommonTaxonomy.GAMEPLAY,
        "no_matches",
        string.Format("{0:D3}", SpinsUsed + 1)
      });
      State.NoMatchStreak++;
      if (State.NoMatchStreak >= 5)
      {
        GameServices.Instance.ReportAchievement("ach_no_matches", 1, 1);
      }
    }
    else
    {
      State.NoMatchStreak = 0;
      if (matchCount == 5)
      {
        GameServices.Instance.ReportAchievement("ach_all_matched", 1, 1);
      }
    }
  }

  void ClearFTUEFlags()
  {
    var ftue = PlayerSingleton.Instance.GetComponent<FTUE>();

    // The no-quit FTUE step is completed on leaving the screen once 2 or more levels are done.
    if (ftue.StepIsReady(FTUEStep.NoQuit) && PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() >= 2)
    {
      ftue.MarkAsComplete(FTUEStep.NoQuit);
    }
  }

  /// <summary>
  /// Reports the matches counted during this spin, then resets the counter for the next one.
  /// </summary>
  void TrackSpinCount()
  {
    Stats.Count(new[] {
      CommonTaxonomy.GAMEPLAY,
      "spin_count",
      string.Format("{0:D3}", SpinsUsed),
      State.RoundStats.MatchesThisSpin.ToString()
    });

    State.RoundStats.MatchesThisSpin = 0;
  }

  /// <summary>
  /// Snapshots the unused cards on the whole board and within the pattern at the moment free spins
  /// run out.
  /// </summary>
  void TrackRemainingCards()
  {
    int remainingCards = board.CardStates(board.AllCoords()).Count(x => !x.Used);
    Stats.Count(remainingCards, new[] {
      CommonTaxonomy.GAMEPLAY,
      "completion_tracking",
      "remaining_cards_at_zero_spins",
      CommonTaxonomy.CurrentDeckID,
      CommonTaxonomy.CurrentDeckStar
    });

    int remainingPatternCards = board.CardStates(board.PatternCoords()).Count(x => !x.Used);
    Stats.Count(remainingPatternCards, new[] {
      CommonTaxonomy.GAMEPLAY,
      "completion_tracking",
      "pattern_cards_at_zero_spins",
      CommonTaxonomy.CurrentDeckID,
      CommonTaxonomy.CurrentDeckStar
    });
  }

  /// <summary>
  /// Each coin source reports free plus paid coins, and only when that sum is positive.
  /// </summary>
  void TrackSessionCoins(RoundStats roundStats)
  {
    DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.CoinScore, roundStats.TotalCoinsEarned);
    if (roundStats.FreeCoinsEarnedByMatches + roundStats.PaidCoinsEarnedByMatches > 0)
    {
      int coinsEarned = roundStats.FreeCoinsEarnedByMatches + roundStats.PaidCoinsEarnedByMatches;
      Stats.Count(coinsEarned, new[] {
        CommonTaxonomy.ECONOMY,
        CommonTaxonomy.COINS_IN,
        "gameplay_matches"
      });

      LogGHCurrencyAdd(coinsEarned, "gameplay_matches");
    }
    if (roundStats.FreeCoinsEarnedByPokerHands + roundStats.PaidCoinsEarnedByPokerHands > 0)
    {
      int coinsEarned = roundStats.FreeCoinsEarnedByPokerHands + roundStats.PaidCoinsEarnedByPokerHands;
      Stats.Count(coinsEarned, new[] {
        CommonTaxonomy.ECONOMY,
        CommonTaxonomy.COINS_IN,
        "gameplay_poker_hands"
      });

      LogGHCurrencyAdd(coinsEarned, "gameplay_poker_hands");
    }
    if (roundStats.FreeCoinsEarnedByPattern + roundStats.PaidCoinsEarnedByPattern > 0)
    {
      int coinsEarned = roundStats.FreeCoinsEarnedByPattern + roundStats.PaidCoinsEarnedByPattern;
      Stats.Count(coinsEarned, new[] {
        CommonTaxonomy.ECONOMY,
        CommonTaxonomy.COINS_IN,
        "gameplay_pattern_bonus"
      });

      LogGHCurrencyAdd(coinsEarned, "gameplay_pattern_bonus");
    }
    if (roundStats.FreeCoinsEarnedByFullCard + roundStats.PaidCoinsEarnedByFullCard > 0)
    {
      int coinsEarned = roundStats.FreeCoinsEarnedByFullCard + roundStats.PaidCoinsEarnedByFullCard;
      Stats.Count(coinsEarned, new[] {
        CommonTaxonomy.ECONOMY,
        CommonTaxonomy.COINS_IN,
        "gameplay_full_card_bonus"
      });

      LogGHCurrencyAdd(coinsEarned, "gameplay_full_card_bonus");
    }
    if (roundStats.FreeCoinsEarnedByUnusedSpins + roundStats.PaidCoinsEarnedByUnusedSpins > 0)
    {
      int coinsEarned = roundStats.FreeCoinsEarnedByUnusedSpins + roundStats.PaidCoinsEarnedByUnusedSpins;
      Stats.Count(coinsEarned, new[] {
        CommonTaxonomy.ECONOMY,
        CommonTaxonomy.COINS_IN,
        "gameplay_unused_spins"
      });

      LogGHCurrencyAdd(coinsEarned, "gameplay_unused_spins");
    }
  }

  void LogGHCurrencyAdd(int amount, string source)
  {
    var round = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
    DralaNia.Count("currency_add", round.ToString(),
      "coins", amount.ToString(),
      DralaNia.StandardLevelFields
        .AddInl("round_id", round)
        .AddInl("currency_name", "coins")
        .AddInl("quantity", amount)
        .AddInl("source", source));
  }

  void UpdateCoinMultiplier()
  {
    board.CoinMultiplier = GetCoinMultiplier();
  }

  /// <summary>
  /// Doubles coin awards once the goals are met.
  /// </summary>
  float GetCoinMultiplier()
  {
    return board.AreGoalsMet() ? 2 : 1;
  }

  /// <summary>
  /// Picks the out-of-spins banner. W2E replaces the paid offer only when none of these block it:
  /// skipW2E, bypassW2E, W2E disabled in config, W2E deferred to the shop close, the player being
  /// able to afford the next pack, too few completed levels or desperate buys, the redemption cap,
  /// or no ad being available.
  /// </summary>
  void FlipToPaidOptions(bool skipW2E)
  {
    BannerCollection.State bannerState = BannerCollection.State.PreWinPaid;

    int placeholderTotalDesperateBuys = TotalDesperateBuys;
    int placeholderSpinCost = SpinCostConfig.GetProgressiveSpinPackCost(TotalDesperateBuys);
    int coins = PlayerSingleton.Get<CoinPurse>().Coins;
    bool inGoalState = board.AreGoalsMet();
    RuntimeConfiguration runtimeConfiguration = PlayerSingleton.Get<RuntimeConfiguration>();
    int minimumCompletedLevels = runtimeConfiguration.GetIntValue("InGameW2E.MinimumCompletedLevels");
    int minimumDesperateBuys = runtimeConfiguration.GetIntValue("InGameW2E.MinimumDesperateBuys");
    int maximumCount = runtimeConfiguration.GetIntValue("InGameW2E.MaximumCount", -1);
    int totalBonusRedemptions = State.W2ESpins / SpinCostConfig.W2ESpinPackSize;

    bool w2eEnabled = !skipW2E && !bypassW2E && runtimeConfiguration.GetBoolValue("InGameW2E.Enabled") &&
      !runtimeConfiguration.GetBoolValue("InGameW2E.ShowAfterBuyDialog") &&
      coins < placeholderSpinCost &&
      PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() >= Mathf.Max(4, minimumCompletedLevels) &&
      placeholderTotalDesperateBuys >= minimumDesperateBuys &&
      (maximumCount == -1 || totalBonusRedemptions < maximumCount);

    if (w2eEnabled)
    {
      bannerState = inGoalState ? BannerCollection.State.PostWinW2E : BannerCollection.State.PreWinW2E;
      W2EBannerController w2eBanner = Banners.GetBanner(bannerState) as W2EBannerController;

      if (w2eBanner != null)
      {
        string reason;
        w2eEnabled = IncentivizedAdManager.Instance.IsAdAvailable(w2eBanner.W2ELocation, out reason);
        Stats.Count(new string[] { CommonTaxonomy.ADS, CommonTaxonomy.W2E, w2eBanner.W2ELocation,
                                                                w2eEnabled ? "available" : "unavailable", reason }); ;
      }
    }

    // When no ad is available, this falls back to the paid banner for the same goal state.
    if (!w2eEnabled)
    {
      bannerState = inGoalState ? BannerCollection.State.PostWinPaid : BannerCollection.State.PreWinPaid;
    }

    Banners.Show(bannerState);

    spinButtons.FlipToState(SpinButtonController.State.Free);

    // bypassW2E lasts for one banner choice only.
    if (bypassW2E)
    {
      bypassW2E = false;
    }
  }
}
