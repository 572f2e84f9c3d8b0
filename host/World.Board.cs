/*
 * Builds the round's screen in code and wires its parts together. The screen root carries the game
 * state manager, and under it sit a 5x5 board of cards grouped in column objects, five reels, the
 * spins display, the spin button, the coin receivers, the feedback prefabs, the tutorial dialogs
 * and the board container. References are joined by direct field assignment or by name through
 * Set, and the root is switched active only once all of them are in place. Small helpers build
 * clips, Animation components, card looks and feedback prefabs. DescribeBoard reads the same
 * objects back for the show step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The "BoardScene" scene: a round. The screen root carries the components the screen messages
/// reach (GameStateManager first, then CardsIntro, BoardBackground; GameStateManager passes them on
/// to the BoardManager on "Board"); the board's 25
/// cards are "Card_r_c" (row r from the top, column c, both 1-5), the spin button "SpinButton".
/// </summary>
public static partial class World
{
    /// <summary>
    /// Assigned while BuildBoard runs and read by DescribeBoard; it stays null until the board has
    /// been built.
    /// </summary>
    public static GameStateManager Round { get; private set; }

    private static void BuildBoard()
    {
        // The round is set up (and counted) before the transition's blockers ask about it.
        GameObject root = ScreenRoot(BoardScene, typeof(GameStateManager));
        root.AddComponent<SFXList>();
        GameStateManager gsm = Round = root.GetComponent<GameStateManager>();
        GameObject cards = Child(root, "Board");
        cards.AddComponent<PokerHandEvaluator>();
        BoardManager board = cards.AddComponent<BoardManager>();
        CardsIntro intro = root.AddComponent<CardsIntro>();
        BoardBackground background = root.AddComponent<BoardBackground>();
        background.Fallback = Child(root, "Background");

        // Payouts: the plainest default table.
        board.BoardConfig = Child(root, "BoardConfig").AddComponent<BoardConfigVO>();
        PayoutTable payouts = board.BoardConfig.gameObject.AddComponent<PayoutTable>();
        Set(payouts, "matchAmount", Value(10));
        Set(payouts, "patternClearAmount", Value(500));
        Set(payouts, "boardClearAmount", Value(1000));
        // Line clears for 1 to 4 lines pay 100, 300, 600 and 1000. n runs from 1 to 4 and indexes
        // the array at n - 1, so Count 2 gets 300.
        Set(payouts, "lineClearAmounts", Enumerable.Range(1, 4).Select(n => New<PayoutTable.NumericKeyEntry>("Count", n, "Value", Value(new[] { 100, 300, 600, 1000 }[n - 1]))).ToArray());
        // Joker bonuses: Range(3, 3) yields 3, 4 and 5, and each indexes the array at n - 3, so
        // five jokers pay 1000.
        Set(payouts, "jokerBonuses", Enumerable.Range(3, 3).Select(n => New<PayoutTable.NumericKeyEntry>("Count", n, "Value", Value(new[] { 200, 500, 1000 }[n - 3]))).ToArray());
        int[] handAmounts = { 50, 100, 200, 300, 500, 1000 };
        // Each PokerHandType value is cast to int to index handAmounts. The enum's values must
        // therefore lie between 0 and 5, each mapping in order, for example value 2 to 200.
        Set(payouts, "pokerHandAmounts", Enum.GetValues(typeof(PokerHandType)).Cast<PokerHandType>().Select(t => New<PayoutTable.PokerHandEntry>("HandType", t, "Value", Value(handAmounts[(int)t]))).ToArray());
        // Set is given the config component and the table, so the default table is the same
        // PayoutTable object just filled in.
        Set(board.BoardConfig, "defaultPayoutTable", payouts);
        Set(board.BoardConfig, "payoutTableOverrides", new BoardConfigVO.PayoutTableOverride[0]);

        board.cardSelector = Child(root, "CardSelector").AddComponent<CardSelectionManager>();
        board.cardSelector.numCards = 13;
        board.stateManager = gsm;
        board.useLines = true;
        board.hintSeconds = 3f;
        board.BoardMask = Child(root, "BoardMask").AddComponent<BoardMaskController>();
        board.BoardMask.MaskSprite = board.BoardMask.gameObject.AddComponent<SpriteRenderer>();
        // Fade-in runs toward an end alpha of 1 and fade-out starts from an alpha of 1. Both
        // follow a straight curve from 0 to 1.
        board.BoardMask.FadeInBehavior = new BoardMaskController.Transition { Curve = AnimationCurve.Linear(0, 0, 1, 1), EndAlpha = 1f };
        board.BoardMask.FadeOutBehavior = new BoardMaskController.Transition { Curve = AnimationCurve.Linear(0, 0, 1, 1), StartAlpha = 1f };

        // 5 columns of 5 cards, top row first; each card has a pattern and a non-pattern look.
        board.columns = new GameObject[5];
        // Columns form the outer loop, and each column holds its cards top row first. A card's
        // local position is (c, -r), so Card_2_3 (row 2, column 3) sits at (2, -1) inside
        // Column_3.
        for (int c = 0; c < 5; c++)
        {
            board.columns[c] = Child(cards, "Column_" + (c + 1));
            board.columns[c].AddComponent<ColumnManager>();
            for (int r = 0; r < 5; r++)
            {
                GameObject card = Child(board.columns[c], "Card_" + (r + 1) + "_" + (c + 1));
                card.transform.localPosition = new Vector3(c, -r, 0);
                card.AddComponent<BoxCollider2D>();
                BoardCardManager manager = card.AddComponent<BoardCardManager>();
                manager.MaskController = card.AddComponent<CardMaskController>();
                manager.MaskController.CardMask = card.AddComponent<SpriteRenderer>();
                manager.MaskController.MultiplierMask = Child(card, "MultiplierMask").AddComponent<SpriteRenderer>();
                manager.Multipliers = new[] { MultiplierBadge(card) };
                // The mask controller's multiplier list holds the badge's burst object, so both
                // refer to the same GameObject.
                manager.MaskController.Multipliers = new[] { manager.Multipliers[0].Burst };
                manager.PatternState = CardLook(card, "Pattern");
                // Each card gets two separate looks, each with its own sub-state, clip and
                // Animation.
                manager.NoPatternState = CardLook(card, "NoPattern");
            }
        }

        // Reels: one per column, results from the pickers (ReelConfigVO weights).
        GameObject reels = Child(root, "Reels");
        ReelManager reelManager = board.Reels = reels.AddComponent<ReelManager>();
        reelManager.SpinDelay = 0.1f;
        ReelConfigVO reelConfig = reelManager.ReelConfig = reels.AddComponent<ReelConfigVO>();
        // Ranks cast from 1 to 14 each get weight 10, except the rank equal to SuperWild, which
        // gets 3.
        reelConfig.weights = Enumerable.Range(1, 14).Select(r => new RankWeight((CardRank)r, r == (int)CardRank.SuperWild ? 3 : 10)).ToList();
        reelConfig.maxSpinTime = 1.5f;
        reelConfig.spinTimeVarianceFactor = 0.8f;
        reelConfig.timeInBetweenStops = 0.2f;
        // Exactly five reels, indexed like the board's columns.
        reelManager.Reels = new ReelAnimationController[5];
        for (int c = 0; c < 5; c++)
        {
            GameObject reel = Child(reels, "Reel_" + (c + 1));
            // One loop covers the longest spin (maxSpinTime): the stand-in wraps a looping state's
            // time, where Unity keeps counting it, so a reel could never count several loops.
            Anim(reel, Clip("ReelSpinAnimation", 2f), Clip("ReelSpinStart", 0.1f), Clip("ReelSpinStop", 0.1f));
            reel.AddComponent<AudioSource>();
            ReelAnimationController controller = reelManager.Reels[c] = reel.AddComponent<ReelAnimationController>();
            // The reel number is zero-based: it is the same c that indexes board.columns.
            controller._reelNumber = c;
            controller.reelConfig = reelConfig;
            controller.Shrinker = ReelCard(reel, "Shrinker");
            controller.Grower = ReelCard(reel, "Grower");
            controller.Teaser = ReelCard(reel, "Teaser");
            GameObject unavailable = Child(reel, "Unavailable");
            controller.UnavailableDisplay = unavailable.AddComponent<ReelUnavailableDisplayController>();
            controller.UnavailableDisplay.UnavailableAnimation = Clip("ReelUnavailable", 0.1f);
            controller.UnavailableDisplay.AvailableAnimation = Clip("ReelAvailable", 0.1f);
            // The unavailable display's two clips go into its own Animation, with the unavailable
            // clip first as the default.
            Anim(unavailable, controller.UnavailableDisplay.UnavailableAnimation, controller.UnavailableDisplay.AvailableAnimation);
        }

        // Remaining spins display.
        GameObject spins = Child(root, "Spins");
        gsm.spinManager = spins.AddComponent<SpinManager>();
        GameObject spinsDisplay = Child(spins, "SpinsLeft");
        // The spins display needs an Animation to play the clips set below, so it gets an empty
        // one here.
        Anim(spinsDisplay);
        RemainingSpinNumberDisplay display = spinsDisplay.AddComponent<RemainingSpinNumberDisplay>();
        display.CurrentText = Text(spinsDisplay, "SpinsLeftText", "{0}", false);
        display.NextText = Text(spinsDisplay, "SpinsNextText", "{0}", false);
        display.DecrementAnimation = Clip("SpinsDecrement", 0.2f);
        display.IncrementAnimation = Clip("SpinsIncrement", 0.1f);
        display.ActiveAnimation = Clip("SpinsActive");
        display.InactiveAnimation = Clip("SpinsInactive");
        display.ShowAnimation = Clip("SpinsShow");
        display.HideAnimation = Clip("SpinsHide");
        display.WarningAnimation = Clip("SpinsWarning");
        // The spin manager's display list is set by name and holds this one display.
        Set(gsm.spinManager, "spinDisplays", new[] { display });

        // Spin button: one "Free" state whose container holds the button.
        GameObject buttons = Child(root, "SpinButtons");
        Anim(buttons);
        SpinButtonController spinButtons = gsm.spinButtons = buttons.AddComponent<SpinButtonController>();
        GameObject free = Child(buttons, "FreeSpin");
        SpinButtonContainer container = free.AddComponent<SpinButtonContainer>();
        // Only the quit button passes through WayOut, so only it is tied to the tutorial's NoQuit
        // step.
        container.SpinButton = Clickable(free, "SpinButton", false);
        container.QuitButton = WayOut(Clickable(free, "QuitButton", false));
        // The controller gets a single state entry, Free, which points at the container above and
        // has an empty transition list. Hints is an empty array rather than null.
        spinButtons.States = new[] { new SpinButtonController.StateEntry { State = SpinButtonController.State.Free, Container = container, Transitions = new SpinButtonController.StateEntry.Transition[0] } };
        spinButtons.Hints = new ShowHideAnimationController[0];

        // Round coins: the receiver the doobers fly to, and its display.
        GameObject roundCoins = Child(root, "RoundCoins");
        CoinReceiver receiver = roundCoins.AddComponent<CoinReceiver>();
        gsm.SessionCoinsDisplay = roundCoins.AddComponent<CoinAmountDisplay>();
        // The same receiver later becomes the feedback mapping's coin receiver and default
        // receiver, so the round-coins display and the feedback share one target.
        gsm.SessionCoinsDisplay.Receiver = receiver;
        gsm.SessionCoinsDisplay.Text = Text(roundCoins, "RoundCoinsText", "round coins {0}", false);
        gsm.SessionCoinsDisplay.Chest = Child(roundCoins, "Chest");
        Child(root, "Purse").AddComponent<GlobalCoinReceiver>();

        // Feedback: display, mapping to prefabs, pop-up coordinator.
        GameObject feedback = Child(root, "Feedback");
        // One display component serves both the board and the state manager, and the mapping below
        // is shared the same way.
        InGameFeedbackDisplay feedbackDisplay = board.feedbackDisplay = gsm.feedbackDisplay = feedback.AddComponent<InGameFeedbackDisplay>();
        BoardFeedbackMapping mapping = feedback.AddComponent<BoardFeedbackMapping>();
        board.feedbackMapping = gsm.feedbackMapping = mapping;
        mapping.StateManager = gsm;
        mapping.CoinReceiver = mapping.DefaultCoinReceiver = receiver;
        mapping.PopupCoordinator = feedback.AddComponent<PopupFeedbackCoordinator>();
        // The spinner flips between the spin button and the spinner feedbacks (message, no coins).
        GameObject spinner = Child(buttons, "Spinner");
        // The spinner object sits under the spin buttons, and one controller is shared by the
        // mapping and the spin-button controller.
        mapping.Spinner = spinButtons.Spinner = spinner.AddComponent<SpinnerController>();
        Anim(spinner, mapping.Spinner.FlipAnimation = Clip("SpinnerFlip", 0.3f));
        InGameFeedbackMapping.FeedbackTypeEntry[] feedbackPrefabs = FeedbackPrefabs(receiver);
        // Entries whose prefab is a SpinnerFeedback go to the spinner list. Except then passes the
        // remaining entries to the standalone list.
        mapping.SpinnerFeedback = feedbackPrefabs.Where(e => e.feedbackPrefab is SpinnerFeedback).ToArray();
        mapping.StandaloneFeedback = feedbackPrefabs.Except(mapping.SpinnerFeedback).ToArray();
        // No per-hand feedback entries are mapped, so the poker-hand mapping is an empty array.
        mapping.PokerHandFeedback = new BoardFeedbackMapping.PokerHandTypeEntry[0];

        // The tutorial's dialogs; the paid-spins intro tops the purse up to one spin pack.
        gsm.SpinCostConfig = root.AddComponent<SpinCostConfigVO>();
        GameObject ftueDialogs = Child(root, "FTUEDialogs");
        board.FTUEDialogs = gsm.FTUEDialogs = ftueDialogs.AddComponent<FTUEDialogs>();
        Dialog jokerIntro = NewDialog<Dialog>(ftueDialogs, "JokerIntroDialog", null);
        // Each dialog's close button gets a responder with its own stat key, so the two closes are
        // told apart.
        Respond<FTUEStatsButtonResponder>(CloseButton(jokerIntro, "CloseButton", false)).StatKey = "joker-intro-closed";
        Dialog paidSpinsIntro = NewDialog<Dialog>(ftueDialogs, "PaidSpinsIntroDialog", null);
        Respond<FTUEStatsButtonResponder>(CloseButton(paidSpinsIntro, "CloseButton", false)).StatKey = "paid-spins-intro-closed";
        paidSpinsIntro.gameObject.AddComponent<FTUECoinAwarder>().SpinCostConfig = gsm.SpinCostConfig;
        // The dialog list pairs the JokerIntro step with the first dialog and PaidSpinsIntro with
        // the second.
        gsm.FTUEDialogs.Dialogs = new[] { FTUEDialog(FTUEStep.JokerIntro, jokerIntro), FTUEDialog(FTUEStep.PaidSpinsIntro, paidSpinsIntro) };

        GameObject container2 = Child(root, "BoardContainer");
        BoardContainerController boardContainer = container2.AddComponent<BoardContainerController>();
        boardContainer.Board = board;
        boardContainer.SpinButtons = spinButtons;
        boardContainer.FirstSpinDisplay = Child(container2, "TapToSpin");
        boardContainer.FirstMatchesDisplay = Child(container2, "TapMatchingCards");
        boardContainer.AfterFirstMatchesDisplay = Child(container2, "AfterFirstMatches");
        // Only the after-first-matches display starts hidden; the other two prompts keep whatever
        // state Child leaves them in.
        boardContainer.AfterFirstMatchesDisplay.SetActive(false);

        GameObject goals = Child(root, "GoalsMet");
        GoalsMetDisplayToggler toggler = goals.AddComponent<GoalsMetDisplayToggler>();
        toggler.Board = board;
        toggler.Target = Child(goals, "PatternComplete");

        intro.Board = board;
        // The transition is read from the root rather than created, so this relies on the screen
        // root already carrying one.
        intro.ScreenTransition = root.GetComponent<ScreenTransition>();
        intro.CardStartLocation = Child(root, "DealFrom").transform;
        intro.DealInterval = 0.02f;
        intro.DealDuration = 0.1f;
        // A single linear curve instance is shared by position, rotation and scale.
        intro.PositionInterpolation = intro.RotationInterpolation = intro.ScaleInterpolation = AnimationCurve.Linear(0, 0, 1, 1);
        intro.PatternNameTexts = new[] { Text(root, "PatternName", "{0}", false) };
        intro.BaseLocalizationKey = "Patterns.";

        gsm.board = board;
        // Both the card-selection screen and the post-game screen lead back to the lobby.
        gsm.cardSelectionScreenName = LobbyScene;
        gsm.postGameSceneName = LobbyScene;
        gsm.MenuButton = Child(root, "MenuButton").AddComponent<BoxCollider2D>();
        gsm.coinsDialog = BuyCoinsScreen(root);
        // The menu object carries both a collider, which becomes MenuButton, and a Button, which
        // is passed to the settings menu.
        gsm.settingsDialog = SettingsMenu(root, gsm.MenuButton.gameObject.AddComponent<Button>());
        BuildRoundEnd(root, gsm, spinButtons);
        // The root is activated last, after every reference above is assigned.
        root.SetActive(true);
    }

    private static FTUEDialogs.Entry FTUEDialog(FTUEStep step, Dialog dialog)
    {
        // Each entry holds the dialog's GameObject rather than the Dialog component, plus an empty
        // constraint list.
        return new FTUEDialogs.Entry { Step = step, Dialog = dialog.gameObject, Constraints = new RuntimeConfiguration.Constraint[0] };
    }

    /// <summary>A way out of the round (quit, restart, cash out): shown once the tutorial's NoQuit step is complete.</summary>
    private static Button WayOut(Button button)
    {
        // The FTUEActiveController is added to the button's own object. The same button is
        // returned, so the call can wrap a Clickable inline.
        button.gameObject.AddComponent<FTUEActiveController>().Step = FTUEStep.NoQuit;
        return button;
    }

    /// <summary>A card's multiplier badge (hot mode's x2): a burst and the current and last multiplier texts.</summary>
    private static MultiplierBurstController MultiplierBadge(GameObject card)
    {
        GameObject badge = Child(card, "Multiplier");
        MultiplierBurstController multiplier = badge.AddComponent<MultiplierBurstController>();
        // Both clips are stored on the controller and added to the badge's Animation, with the
        // appear clip first as the default.
        Anim(badge, multiplier.AppearAnimation = Clip("MultiplierAppear", 0.2f), multiplier.IncrementAnimation = Clip("MultiplierIncrement", 0.2f));
        multiplier.Burst = Child(badge, "MultiplierBurst");
        multiplier.CurrentMultiplierText = Text(badge, "MultiplierText", "x{0}", false).gameObject;
        multiplier.LastMultiplierText = Text(badge, "LastMultiplierText", "x{0}", false).gameObject;
        return multiplier;
    }

    private static PayoutTable.ValueEntry Value(int amount)
    {
        // Every payout amount is built here from the given amount, an empty runtime override key
        // and a cachedAmount of -1.
        return New<PayoutTable.ValueEntry>("amount", amount, "runtimeOverrideKey", "", "cachedAmount", -1);
    }

    /// <summary>A placeholder clip; events are (function name, time) pairs.</summary>
    public static AnimationClip Clip(string name, float length = 0f, params object[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        // Events are read in pairs of name then time. The time must be a boxed float such as 0.1f,
        // because a boxed int fails the (float) unbox. An odd number of arguments fails when
        // reading events[i + 1].
        for (int i = 0; i < events.Length; i += 2)
        {
            clip.AddEvent(new AnimationEvent((string)events[i], (float)events[i + 1]));
        }
        return clip;
    }

    /// <summary>An Animation holding the clips (the first is its default clip); nothing plays on enable.</summary>
    private static Animation Anim(GameObject obj, params AnimationClip[] clips)
    {
        // An Animation that a RequireComponent already added holds the clips.
        Animation anim = obj.GetComponent<Animation>() ?? obj.AddComponent<Animation>();
        anim.playAutomatically = false;
        foreach (AnimationClip clip in clips)
        {
            anim.AddClip(clip, clip.name);
        }
        if (clips.Length > 0)
        {
            anim.clip = clips[0];
        }
        return anim;
    }

    private static BoardCardManagerSubState CardLook(GameObject card, string name)
    {
        GameObject look = Child(card, name);
        BoardCardManagerSubState state = look.AddComponent<BoardCardManagerSubState>();
        // Each look gets its own CardUse clip instance, which is stored on the sub-state and also
        // added to the look's Animation.
        state.UseAnimation = Clip("CardUse", 0.2f);
        Anim(look, state.UseAnimation);
        state.ViewControllers = new CardViewController[0];
        return state;
    }

    private static CardManager ReelCard(GameObject reel, string name)
    {
        GameObject obj = Child(reel, name);
        // A reel card mirrors a board card's look: a 0.1 s use clip on its own Animation and no
        // view controllers.
        CardManager card = obj.AddComponent<CardManager>();
        card.useAnimation = Clip("ReelCardUse", 0.1f);
        Anim(obj, card.useAnimation);
        card.ViewControllers = new CardViewController[0];
        return card;
    }

    /// <summary>A TextMesh on a prefab child (outside the scene) of a feedback prefab.</summary>
    private static TextMesh PartText(GameObject prefab, string name)
    {
        // NewPrefab gets the parent prefab's transform and the TextMesh type, so the child is
        // created already carrying its TextMesh.
        return EngineHost.NewPrefab(name, prefab.transform, typeof(TextMesh)).GetComponent<TextMesh>();
    }

    /// <summary>One prefab per feedback type the board queues.</summary>
    private static InGameFeedbackMapping.FeedbackTypeEntry[] FeedbackPrefabs(CoinReceiver receiver)
    {
        var entries = new List<InGameFeedbackMapping.FeedbackTypeEntry>();
        Action<InGameFeedback.FeedbackType, InGameFeedback> add = (type, prefab) =>
            entries.Add(new InGameFeedbackMapping.FeedbackTypeEntry { type = type, feedbackPrefab = prefab });

        // Single match: the clip's event launches the coins.
        GameObject single = EngineHost.NewPrefab("SingleMatchFeedback", null);
        // The 0.1 s event in the 0.4 s clip names SpawnDoobersFromAnimation, which Unity calls on
        // the prefab's scripts when the event fires.
        Anim(single, Clip("SingleMatch", 0.4f, "SpawnDoobersFromAnimation", 0.1f));
        SingleMatchFeedback singleMatch = single.AddComponent<SingleMatchFeedback>();
        singleMatch.scoreText = new ScoreText[0];
        add(InGameFeedback.FeedbackType.SingleMatch, singleMatch);

        // Line clears: one effect per number of lines.
        GameObject lines = EngineHost.NewPrefab("LineClearFeedback", null, typeof(LineClearFeedback));
        LineClearFeedback lineClear = lines.GetComponent<LineClearFeedback>();
        Type[] lineTypes = { typeof(SingleLineClearFeedback), typeof(DoubleLineClearFeedback), typeof(TripleLineClearFeedback), typeof(QuadrupleLineClearFeedback) };
        // Select's index supplies NumLines, so the four types map to 1 to 4 lines in array order;
        // TripleLineClearFeedback gets 3.
        lineClear.FeedbackEntries = lineTypes.Select((t, i) =>
        {
            // NewPrefab is asked to add type t, and GetComponent(t) is cast to the base type, so
            // each listed type must derive from BaseLineClearFeedback.
            BaseLineClearFeedback effect = (BaseLineClearFeedback)EngineHost.NewPrefab(t.Name, null, t).GetComponent(t);
            effect.ScoreTexts = new TextFormatter[0];
            return new LineClearFeedback.FeedbackEntry { NumLines = i + 1, Feedback = effect };
        }).ToArray();
        add(InGameFeedback.FeedbackType.LineClear, lineClear);

        // Pattern: the pop-up's clip tells the feedback (through AnimationMessages) when to show
        // the effect, spew the coins and, in hot mode, add the x2 multipliers.
        GameObject pattern = EngineHost.NewPrefab("PatternFeedback", null);
        PatternFeedback patternFeedback = pattern.AddComponent<PatternFeedback>();
        patternFeedback.SpewIntervalSeconds = 0.05f;
        patternFeedback.DooberAutoCollectTime = 0.3f;
        patternFeedback.MultiplierRevealDuration = 0.5f;
        patternFeedback.AmountFormatters = new TextFormatter[0];
        patternFeedback.EffectPrefab = EngineHost.NewPrefab("PatternCompleteEffect", null, typeof(PatternCompleteEffect));
        // The popup is a child of the pattern prefab, and it is what the feedback queues. Its
        // AnimationMessages forwards each key to the pattern object under the message name.
        GameObject popup = EngineHost.NewPrefab("PatternPopup", pattern.transform);
        Anim(popup);
        AnimationMessages messages = popup.AddComponent<AnimationMessages>();
        messages.Entries = new[]
        {
            new AnimationMessages.Entry { AnimationKey = "effect", Target = pattern, Message = "ShowEffect" },
            new AnimationMessages.Entry { AnimationKey = "spew", Target = pattern, Message = "SpewCoins" },
            new AnimationMessages.Entry { AnimationKey = "multipliers", Target = pattern, Message = "AddMultipliers" },
        };
        patternFeedback.QueuableFeedback = popup;
        // The normal clip runs 1 s, firing "effect" at 0.1 s and "spew" at 0.3 s. The hot-mode
        // clip runs 1.5 s with the same two keys plus "multipliers" at 0.6 s.
        patternFeedback.NonHotModeAnimation = MessageClip("PatternComplete", 1f, "effect", 0.1f, "spew", 0.3f);
        patternFeedback.HotModeAnimation = MessageClip("PatternHotMode", 1.5f, "effect", 0.1f, "spew", 0.3f, "multipliers", 0.6f);
        add(InGameFeedback.FeedbackType.Pattern, patternFeedback);

        // Win: intro, unused spins paid, the round's coins spewed (clip event), outro.
        GameObject win = EngineHost.NewPrefab("WinFeedback", null);
        WinFeedback winFeedback = win.AddComponent<WinFeedback>();
        winFeedback.IntroAnimation = Clip("WinIntro", 0.5f);
        winFeedback.OutroAnimation = Clip("WinOutro", 0.3f);
        // The SpewCoins event fires 0.1 s into the 1 s coin-award clip.
        winFeedback.CoinAwardAnimation = Clip("WinCoinAward", 1f, "SpewCoins", 0.1f);
        winFeedback.RedeemSpinsIntro = Clip("WinRedeemIntro", 0.2f);
        winFeedback.RedeemSpinsOutro = Clip("WinRedeemOutro", 0.2f);
        Anim(win);
        winFeedback.DooberAutoCollectTime = 0.3f;
        winFeedback.SpinRedeemInterval = 0.1f;
        winFeedback.DoobersPerSecond = 20f;
        winFeedback.SpewDuration = 0.5f;
        winFeedback.HeaderAnimNode = EngineHost.NewPrefab("Header", win.transform).transform;
        winFeedback.SpewSource = EngineHost.NewPrefab("Chest", win.transform);
        winFeedback.ExtraSpinsCountTexts = new[] { EngineHost.NewPrefab("ExtraSpins", win.transform, typeof(TextMesh), typeof(TextFormatter)).GetComponent<TextFormatter>() };
        winFeedback.SpewBurndownTexts = new TextFormatter[0];
        winFeedback.CongratulatoryTexts = new WinFeedback.CongratulatoryText[0];
        winFeedback.TierRingos = new Sprite[0];
        GameObject scorePopup = EngineHost.NewPrefab("CoinAmountPopup", null, typeof(TextMesh), typeof(TextFormatter), typeof(CoinAmountFeedbackController));
        winFeedback.ScorePopupPrefab = scorePopup.GetComponent<CoinAmountFeedbackController>();
        winFeedback.ScorePopupPrefab.Texts = new[] { scorePopup.GetComponent<TextFormatter>() };
        // Unlike the other Animations built here, the score popup plays its one clip
        // automatically, and an AutoDestroyAnimation is added beside it.
        Anim(scorePopup, Clip("CoinAmountPopup", 0.5f)).playAutomatically = true;
        scorePopup.AddComponent<AutoDestroyAnimation>();
        add(InGameFeedback.FeedbackType.Win, winFeedback);

        // Poker hand and joker bonus: text and score, coins per card, over while the clip plays.
        PokerHandFeedback poker = TextAndScore<PokerHandFeedback>("PokerHand");
        poker.BaseLocalizationKey = "PokerHand.";
        add(InGameFeedback.FeedbackType.PokerHand, poker);
        JokerBonusFeedback joker = TextAndScore<JokerBonusFeedback>("JokerBonus");
        joker.LocalizationKey = "JokerBonus";
        add(InGameFeedback.FeedbackType.JokerBonus, joker);

        GameObject fullCard = EngineHost.NewPrefab("FullCardFeedback", null);
        Anim(fullCard, Clip("FullCard", 1f));
        // The full-card feedback is an AnimationDrivenFeedback whose only setup is a 1 s FullCard
        // clip.
        add(InGameFeedback.FeedbackType.FullCard, fullCard.AddComponent<AnimationDrivenFeedback>());

        // The spin-reveal prefab gets its component from NewPrefab and no further setup.
        add(InGameFeedback.FeedbackType.SpinReveal, EngineHost.NewPrefab("SpinRevealFeedback", null, typeof(SpinRevealFeedback)).GetComponent<SpinRevealFeedback>());

        GameObject message = EngineHost.NewPrefab("MessageFeedback", null);
        MessageFeedback messageFeedback = message.AddComponent<MessageFeedback>();
        messageFeedback.Texts = new[] { PartText(message, "Message") };
        add(InGameFeedback.FeedbackType.PositiveMessage, messageFeedback);
        GameObject noCoins = EngineHost.NewPrefab("NoCoinsFeedback", null);
        noCoins.AddComponent<NoCoinsFeedback>().HoldTime = 1f;
        // The component is read back with GetComponent because AddComponent's result went straight
        // into setting HoldTime.
        add(InGameFeedback.FeedbackType.NoCoins, noCoins.GetComponent<NoCoinsFeedback>());
        // Ten entries, one for each add call above.
        return entries.ToArray();
    }

    /// <summary>The "{name}Feedback" prefab: a 1 s "{name}" clip, texts "{name}Name" and "{name}Score".</summary>
    private static T TextAndScore<T>(string name) where T : TextAndScoreFeedback
    {
        GameObject prefab = EngineHost.NewPrefab(name + "Feedback", null);
        Anim(prefab, Clip(name, 1f));
        T feedback = prefab.AddComponent<T>();
        feedback.typeTexts = new[] { PartText(prefab, name + "Name") };
        feedback.scoreTexts = new[] { PartText(prefab, name + "Score") };
        return feedback;
    }

    /// <summary>A clip whose events call AnimationMessages.MessageFromAnimation(key): (key, time) pairs.</summary>
    private static AnimationClip MessageClip(string name, float length, params object[] keys)
    {
        AnimationClip clip = Clip(name, length);
        for (int i = 0; i < keys.Length; i += 2)
        {
            // Each key becomes the event's string parameter and the following value its time, so
            // the same float rule as Clip applies. For example, ("spew", 0.3f) calls
            // MessageFromAnimation with "spew" at 0.3 s.
            clip.AddEvent(new AnimationEvent("MessageFromAnimation", (float)keys[i + 1]) { stringParameter = (string)keys[i] });
        }
        return clip;
    }

    /// <summary>`show`: the board (rank per cell, * matched, [] pattern cells), reels, spins, round coins.</summary>
    static partial void DescribeBoard(List<string> lines)
    {
        GameStateManager gsm = Round;
        // Nothing is printed unless the round exists, has state, is active in the hierarchy and
        // its board has state. A show step outside a round adds no board lines.
        if (gsm == null || gsm.State == null || !gsm.gameObject.activeInHierarchy || gsm.board.State == null)
        {
            return;
        }
        BoardManager board = gsm.board;
        BoardPattern pattern = board.CurrentBoardPattern;
        // The header names the pattern only when one is set and its name is not empty.
        lines.Add("board (Card_r_c; * matched, [] pattern)" + (pattern != null && !string.IsNullOrEmpty(pattern.name) ? " pattern " + pattern.name : ""));
        for (int r = 0; r < 5; r++)
        {
            var cells = new List<string>();
            for (int c = 0; c < 5; c++)
            {
                // BoardCards is indexed column first, so [c][r] is row r of column c, while the
                // loops print one row per line.
                CardState card = board.State.BoardCards[c][r];
                string cell = RankName(card.Rank) + (card.Used ? "*" : "");
                // The pattern is queried row first, unlike BoardCards. Each cell is padded to six
                // characters: a used Queen in the pattern prints "[Q*]  ", and an unused 7 outside
                // it prints " 7    ".
                cells.Add((pattern != null && pattern.GetValue(r, c) ? "[" + cell + "]" : " " + cell + " ").PadRight(6));
            }
            lines.Add("  " + string.Concat(cells));
        }
        lines.Add("reels: " + string.Join(" ", board.State.ReelCards.Select(x => RankName(x.Rank) + (x.Used ? "*" : ""))));
        // "won" and "pattern complete" are added only when their flags hold, after the adjusted
        // spin count and the round's coins.
        lines.Add("spins left: " + gsm.AdjustedSpins + "  round coins: " + gsm.State.Coins + (board.AreGoalsMet() ? "  pattern complete" : "") + (gsm.State.Won ? "  won" : ""));
        // GetComponentsInChildren without an argument skips inactive objects, and the banners it
        // does find are kept only while IsShowing is true.
        foreach (BannerController banner in gsm.Banners.Manager.GetComponentsInChildren<BannerController>().Where(b => b.IsShowing))
        {
            // Each showing banner is listed with the names of its buttons in brackets.
            lines.Add("banner " + banner.name + ": " + string.Join(" ", banner.GetComponentsInChildren<Button>().Select(b => "[" + b.name + "]")));
        }
    }

    private static string RankName(CardRank rank)
    {
        switch (rank)
        {
            case CardRank.None: return "-";
            case CardRank.Ace: return "A";
            case CardRank.Jack: return "J";
            case CardRank.Queen: return "Q";
            case CardRank.King: return "K";
            case CardRank.SuperWild: return "Joker";
            // Any other rank prints its integer value, so a rank whose value is 7 prints "7".
            default: return ((int)rank).ToString();
        }
    }
}
