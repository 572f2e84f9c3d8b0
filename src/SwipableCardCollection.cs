/*
 * Lays out a horizontal strip of selectable cards, with one card per deck of each purchased deck
 * pack and a single card for an unpurchased pack, and lets the player swipe between them through a
 * SwipeList whose Offsets list stays index-aligned with spawnedItems. Initialize hooks up the
 * swipe events and spawns the cards once, on whichever of Start, OnScreenLoaded or
 * OnScreenTransitionIn runs first. When the screen transition finishes, ShowPendingAwards visits
 * cards with pending awards, reports achievements and runs the registered post-game steps in
 * order. Drags move this transform directly, releases run MoveTowardsItem to settle on a card, and
 * UpdateFocusStates derives focus amounts and palette colors from the current offset. Buying a
 * pack replaces its card with its decks, and the scripted flows set the swipe list's Locked flag
 * so user swipes can't interrupt them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenteNix;
using ZenteNix.GameServices;
using ZenteNix.Haptics;
using UnityEngine;

/// <summary>
/// A swipable card collection for cards to select levels.
/// </summary>
public class SwipableCardCollection : MonoBehaviour
{
    /// <summary>
    /// Pairs a palette slot with the material whose color UpdateColors blends between the two cards
    /// nearest the centre of the strip.
    /// </summary>
    [Serializable]
    public class ColorableEntry
    {
        public ColorPalette.ColorType ColorType;
        public MaterialColor Item;
    }

    /// <summary>
    /// One card on the strip: its root container object plus the card component that answers focus,
    /// color, cost and award calls. Entries in spawnedItems share their index with
    /// _swipeList.Offsets.
    /// </summary>
    [Serializable]
    public class SpawnedItem
    {
        public GameObject GameObject;
        public ISwipableCard Swipable;
    }

    /// <summary>
    /// OnScreenTransitionIn moves the strip to this x and sets the swipe offset to its negative, so
    /// the first settle slides the cards in from there.
    /// </summary>
    public float InitialXOffset = 12f;
    /// <summary>
    /// Spacing in world units between neighbouring cards. Card i is centred when the swipe offset
    /// equals i times this value, and focus and color weights are scaled by it.
    /// </summary>
    public float DistanceBetweenCards = 10f;
    /// <summary>
    /// Duration of a settle in seconds when no release velocity is given, as in the scripted moves.
    /// </summary>
    public float SwitchTime = 0.3f;
    public AnteConfigVO AnteConfig;
    public GameObject DeckProgressionPrefab;
    public GameObject DeckPackPurchasePrefab;
    public BuyCoinsDialogController BuyScreen;
    public SwipeListBox TouchBox;
    public AnimationCurve SwitchEase;
    public AudioClip SwipeSound;
    public ColorableEntry[] Colorable;
    /// <summary>
    /// Turned on only for the duration of ShowPendingAwards.
    /// </summary>
    public GameObject[] AwardClickBlockers;

    /// <summary>
    /// Key of the appointment checked in NotEnoughCoinsFlow. The doinker is shown only when that
    /// appointment exists and has zero time remaining.
    /// </summary>
    public string BonusCoinsAppointmentKey;
    public GameObject BonusCoinsDoinker;

    /// <summary>
    /// Guards Initialize so the three entry points that call it spawn cards and subscribe the swipe
    /// handlers only once.
    /// </summary>
    private bool _initialized = false;
    private SwipeList _swipeList = new SwipeList();
    /// <summary>
    /// Card index the strip settles on. SetCurrentDeck also passes it to PlayerProgression as the
    /// current deck.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// Strip position captured in Initialize. The target x for card index n is _origin.x minus n
    /// times DistanceBetweenCards.
    /// </summary>
    private Vector3 _origin;
    /// <summary>
    /// Set when the transition-in finishes and cleared when a deck launches. Together with the
    /// swipe list's lock it gates the play button.
    /// </summary>
    private bool _screenHasFocus;
    private List<SpawnedItem> spawnedItems = new List<SpawnedItem>();
    private GameObject container;
    private List<IPostGameAwardStep> _postGameAwardSteps = new List<IPostGameAwardStep>();

    /// <summary>
    /// ElementAtOrDefault yields null for an index that is negative or past the end, so such an
    /// index returns null rather than throwing.
    /// </summary>
    public Button GetButtonForIndex(int idx)
    {
        var item = spawnedItems.ElementAtOrDefault(idx);
        return item == null || item.Swipable == null
            ? null
            : item.Swipable.MainButton;
    }

    public Action Launched { get; set; }
    public Action PresentedAwards { get; set; }
    public Action PresentedNoAwards { get; set; }

    /// <summary>
    /// Gives the two presentation callbacks no-op delegates, so ShowPendingAwards can invoke them
    /// without null checks. Launched stays null until assigned, and LaunchCurrentDeck does nothing
    /// while it is null.
    /// </summary>
    public SwipableCardCollection()
    {
        PresentedAwards = () => { };
        PresentedNoAwards = () => { };
    }

    /// <summary>
    /// Removing first makes registration idempotent: registering the same step again leaves one
    /// entry, moved to the end of the run order.
    /// </summary>
    public void RegisterPostGameAwardStep(IPostGameAwardStep step)
    {
        UnregisterPostGameAwardStep(step);
        _postGameAwardSteps.Add(step);
    }

    public void UnregisterPostGameAwardStep(IPostGameAwardStep step)
    {
        _postGameAwardSteps.Remove(step);
    }

    /// <summary>
    /// Walks packs in DeckPackOrder, appending each card's x to Offsets as the card is added, which
    /// keeps both lists aligned. For example, with spacing 10 and this transform at x 0, a
    /// purchased pack of two decks followed by an unpurchased pack gives offsets 0, 10 and 20.
    /// </summary>
    private void SpawnCards()      
    {
        var progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
        container = new GameObject("Cards");
        container.transform.parent = transform;

        var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
        // When this flag is false, spawning stops after the first unpurchased pack's card, so
        // later packs get no card at all.
        var showW2TeaseCard = runtimeConfig.GetBoolValue("AllDeckPacksVisible", true);
        var spawnX = transform.position.x;

        foreach (var deckPack in progression.DeckPackOrder)
        {
            if (progression.GetDeckPackPurchasedState(deckPack.Name))
            {
                foreach (var deck in deckPack.Decks)
                {
                    _swipeList.Offsets.Add(spawnX);
                    var item = SpawnDeck(deck, spawnX, container.transform);
                    spawnedItems.Add(item);
                    spawnX += DistanceBetweenCards;
                }
            }
            else
            {
                _swipeList.Offsets.Add(spawnX);
                spawnedItems.Add(SpawnDeckPack(deckPack, spawnX, container.transform));
                spawnX += DistanceBetweenCards;
                if (!showW2TeaseCard)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds a card for one deck at spawnX, using this transform's y and z. The position is set
    /// before parenting, and Unity keeps world position when a parent is assigned, so the card
    /// lands at spawnX in world space wherever the strip currently sits.
    /// </summary>
    private SpawnedItem SpawnDeck(DeckConfigVO deckConfig, float spawnX, Transform parent)
    {
        var deckContainer = new GameObject("Deck");
        deckContainer.transform.position = new Vector3(spawnX, transform.position.y, transform.position.z);
        deckContainer.transform.parent = parent;

        GameObject art = null;

        if (deckConfig.deckArtPrefab != null)
        {
            art = Instantiate(deckConfig.deckArtPrefab, deckContainer.transform.position, deckContainer.transform.rotation) as GameObject;
            art.transform.parent = deckContainer.transform;
        }

        var progressionGO = Instantiate(DeckProgressionPrefab, deckContainer.transform.position, deckContainer.transform.rotation) as GameObject;
        progressionGO.transform.parent = deckContainer.transform;
        var progression = progressionGO.GetComponent<LevelCardProgression>();
        progression.BindDeck(deckConfig, art, AnteConfig, BuyScreen);
        // Through these subscriptions the card reports back to this collection: play taps, too few
        // coins, a W2E reward and coin purchases each start a flow below.
        progression.PlayClicked += OnPlayButtonClicked;
        progression.NotEnoughCoins += OnNotEnoughCoins;
        progression.W2EEarned += OnW2EEarned;
        progression.PurchaseMade += OnCoinPurchaseMade;

        return new SpawnedItem
               {
            GameObject = deckContainer,
            Swipable = progression
        };
    }

    /// <summary>
    /// Builds the single card shown for an unpurchased pack, placed the same way as a deck card.
    /// Its Swipable is the DeckPackDisplay, which OnDeckPackPurchaseAnimationFinished later finds
    /// by reference.
    /// </summary>
    private SpawnedItem SpawnDeckPack(DeckPack deckPack, float spawnX, Transform parent)
    {
        var deckPackContainer = new GameObject("DeckPack");
        deckPackContainer.transform.position = new Vector3(spawnX, transform.position.y, transform.position.z);
        deckPackContainer.transform.parent = parent;

        GameObject art = null;

        if (deckPack.UnpurchasedPrefab != null)
        {
            art = Instantiate(deckPack.UnpurchasedPrefab, deckPackContainer.transform.position, deckPackContainer.transform.rotation) as GameObject;
            art.transform.parent = deckPackContainer.transform;
        }

        var display = deckPack.DeckPackUI.InstantiateChild<DeckPackDisplay>(deckPackContainer);
        display.BindDeckPack(deckPack, art, BuyScreen);
        // Purchase, the start and end of the purchase animation, and the jump button drive the
        // swap of this card for the pack's decks.
        display.Purchased += OnDeckPackPurchased;
        display.PurchasedAnimationStarted += OnDeckPackPurchaseAnimationStarted;
        display.PurchasedAnimationFinished += OnDeckPackPurchaseAnimationFinished;
        display.JumpButtonClicked += OnDeckPackJumpButtonClicked;

        return new SpawnedItem
        {
            GameObject = deckPackContainer,
            Swipable = display
        };
    }

    /// <summary>
    /// Any of the three entry points may be the first to run, so each one initializes behind the
    /// same guard.
    /// </summary>
    void OnScreenLoaded()
    {
        if (!_initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Starts on the first card with pending awards, falling back to GetActiveCardIndex when there
    /// are none.
    /// </summary>
    void OnScreenTransitionIn()
    {
        if (!_initialized)
        {
            Initialize();
        }

        var startIndex = -1;
        for (var i = 0; i < spawnedItems.Count; i++)
        {
            if (spawnedItems[i].Swipable.HasPendingAwards())
            {
                startIndex = i;
                break;
            }
        }

        startIndex = startIndex == -1 ? GetActiveCardIndex() : startIndex;
        SetCurrentDeck(startIndex, startIndex);

        // The strip is shifted to InitialXOffset and the swipe offset is recorded to match, so the
        // later settle onto the starting card animates in from that side.
        transform.SetX(InitialXOffset, false);
        _swipeList.CurrentOffset = -1 * InitialXOffset;
        // Passing the same card twice with weight 0 sets every palette entry fully to the starting
        // card's colors, because no focus update has run yet.
        UpdateColors(spawnedItems[startIndex].Swipable, spawnedItems[startIndex].Swipable, 0);

        // Costs and locked indices depend on each card's position, so both are recomputed every
        // time the screen enters.
        UpdateAnteCosts();
        UpdateLockedIndices();

        // Hidden on entry; only NotEnoughCoinsFlow turns it on.
        if (BonusCoinsDoinker != null)
        {
            BonusCoinsDoinker.SetActive(false);
        }
    }

    void Start()
    {
        if (!_initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// _origin is captured before any swipe moves the transform, because every settle target is
    /// derived from it. Handing TouchBox the same SwipeList routes touches into the handlers
    /// subscribed here.
    /// </summary>
    private void Initialize()
    {
        _initialized = true;
        _origin = transform.position;
        _swipeList.CurrentOffset = 0;

        _swipeList.Touched += OnTouched;
        _swipeList.Moved += OnMoved;
        _swipeList.Released += OnReleased;

        TouchBox.SwipeList = _swipeList;

        SpawnCards();
    }

    /// <summary>
    /// Focus is granted before the award sequence starts, but play taps stay blocked while that
    /// sequence holds the lock.
    /// </summary>
    void OnScreenTransitionInFinished()
    {
        _screenHasFocus = true;
        StartCoroutine(ShowPendingAwards());
    }

    /// <summary>
    /// For each card with pending awards, in strip order, makes it current, slides to it at
    /// SwitchTime and waits for the card's own award coroutine. The first slide leaves the colors
    /// set on entry, and later slides blend them.
    /// </summary>
    private IEnumerator ShowPendingAwards()
    {
        if (AwardClickBlockers != null)
        {
            foreach (var blocker in AwardClickBlockers)
            {
                blocker.SetActive(true);
            }
        }

        // Holds the swipe lock through the award slides and every post-game step. It is released
        // only at the end.
        _swipeList.Locked = true;
        var hadAwards = false;
        var updateColors = false;

        for (var i = 0; i < spawnedItems.Count; i++)
        {
            if (spawnedItems[i].Swipable.HasPendingAwards())
            {
                hadAwards = true;
                SetCurrentDeck(i, _currentIndex);
                yield return StartCoroutine(MoveTowardsItem(0f, updateColors));
                yield return StartCoroutine(spawnedItems[i].Swipable.ShowPendingAwards(i));
                updateColors = true;
            }
        }

        // Without awards the strip still settles on the active card, and the matching callback
        // tells listeners which case happened.
        if (!hadAwards)
        {
            var activeDeck = GetActiveCardIndex();
            SetCurrentDeck(activeDeck, _currentIndex);
            yield return StartCoroutine(MoveTowardsItem(0f, false));
            PresentedNoAwards();
        }
        else
        {
            PresentedAwards();
        }

        AwardStarAchievements();
        AwardDAUAchievements();

        // The lambda captures this flag, and the completion event clears it. Each step must raise
        // PostGameAwardStepComplete before the next step can begin.
        bool postGameAwardStepInProgress;
        EventHandler postGameAwardStepComplete = (sender, e) => postGameAwardStepInProgress = false;
        var steps = new List<IPostGameAwardStep>(_postGameAwardSteps); // Iterate over a copy so unregisters can be safe
        foreach (var step in steps)
        {
            if (step != null)
            {
                postGameAwardStepInProgress = true;
                // The handler is attached before Begin, so a step that completes synchronously
                // inside BeginPostGameAwardStep clears the flag and the wait loop never yields.
                step.PostGameAwardStepComplete += postGameAwardStepComplete;
                step.BeginPostGameAwardStep(hadAwards);
                while (postGameAwardStepInProgress)
                {
                    yield return 0;
                }

                // Detaching the shared delegate keeps a step's later completion events from
                // touching the flag while another step runs.
                step.PostGameAwardStepComplete -= postGameAwardStepComplete;
            }
        }

        _swipeList.Locked = false;

        if (AwardClickBlockers != null)
        {
            foreach (var blocker in AwardClickBlockers)
            {
                blocker.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reports the total completed levels against four thresholds, then gives each deck silver and
    /// gold checks by subtracting its tier sizes cumulatively. Example: tiers 10, 5, 5 with 17
    /// completed leave 7, then 2, so silver is reported, then -3, so gold is not. The tier at index
    /// 0 has an empty name and reports nothing, and decks are numbered i + 1 in AllDecks order.
    /// </summary>
    private void AwardStarAchievements()
    {
        var playerProgression = PlayerSingleton.Get<PlayerProgression>();
        var numGamesCompleted = playerProgression.GetTotalNumCompletedLevels();
        GameServices.Instance.ReportAchievement("ach_50_rings", numGamesCompleted, 50);
        GameServices.Instance.ReportAchievement("ach_100_rings", numGamesCompleted, 100);
        GameServices.Instance.ReportAchievement("ach_150_rings", numGamesCompleted, 150);
        GameServices.Instance.ReportAchievement("ach_200_rings", numGamesCompleted, 200);

        var silverAchievementPrefix = new[]
                                      {
                                          string.Empty,
                                          "deck_{0}_silver",
                                          "deck_{0}_gold",
                                      };

        var allDecks = playerProgression.AllDecks.ToArray();
        for (var i = 0; i < allDecks.Length; i++)
        {
            var deckConfig = allDecks[i];

            var numStarsEarned = playerProgression.GetNumCompletedLevels(deckConfig.deckName);
            for (var j = 0; j < Math.Min(silverAchievementPrefix.Length, deckConfig.levelTiers.Length); j++)
            {
                numStarsEarned -= deckConfig.levelTiers[j];
                if (numStarsEarned >= 0 && !string.IsNullOrEmpty(silverAchievementPrefix[j]))
                {
                    GameServices.Instance.ReportAchievement(
                        string.Format(silverAchievementPrefix[j], i + 1),
                        1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Counts back from the end of DaysPlayed, up to 10 entries, starting from today's UTC date. An
    /// entry counts while it lies at most about one day before the previously counted date; the
    /// small tolerance lets exact one-day gaps pass despite floating point error. Example: today,
    /// yesterday and the day before give 3, but a two-day gap stops the count.
    /// </summary>
    private void AwardDAUAchievements()
    {
        var daysPlayed = PlayerSingleton.Get<PlayerStatistics>().DaysPlayed;

        int consecutiveDays = 0;
        DateTime lastDatePlayed = DateTime.UtcNow.Date;
        for (int i = 1; i <= 10; ++i)
        {
            // The last item on the list of playing days is the current day so if we don't have that we exit
            if (daysPlayed.Count >= i && (lastDatePlayed - daysPlayed[daysPlayed.Count - i]).TotalDays <= 1.00001)
            {
                consecutiveDays++;
                lastDatePlayed = daysPlayed[daysPlayed.Count - i];
            }
            else
            {
                break;
            }
        }

        if (consecutiveDays >= 3)
        {
            GameServices.Instance.ReportAchievement("ach_3_days", 1, 1);
        }

        if (consecutiveDays >= 10)
        {
            GameServices.Instance.ReportAchievement("ach_10_days", 1, 1);
        }
    }

    /// <summary>
    /// Returns the first unlocked deck whose completed levels fall below its first tier. Failing
    /// that, it returns the first unlocked deck still short of the sum of its tiers, and otherwise
    /// the last card. Example: tiers 10, 5, 5 with 12 completed pass the first test but not 12 &lt;
    /// 20, so that deck becomes the fallback. AllDecks indices are used directly as card indices.
    /// </summary>
    private int GetActiveCardIndex()
    {
        var firstLockedDeckIndex = -1;
        var playerProgression = PlayerSingleton.Get<PlayerProgression>();
        var deckConfigs = playerProgression.AllDecks.ToArray();
        for (var i = 0; i < deckConfigs.Length; i++)
        {
            var numCompletedLevels = playerProgression.GetNumCompletedLevels(deckConfigs[i].deckName);
            var unlocked = playerProgression.GetDeckUnlockedState(deckConfigs[i].deckName);
            var completedAllLevels = numCompletedLevels >= deckConfigs[i].levelTiers[0];

            if (unlocked && !completedAllLevels) // player has unlocked the deck but not completed it yet.
            {
                return i;
            }

            if (firstLockedDeckIndex == -1 && unlocked && (numCompletedLevels < deckConfigs[i].levelTiers.Sum()))
            {
                firstLockedDeckIndex = i;
            }
        }

        return firstLockedDeckIndex == -1
            ? spawnedItems.Count - 1
            : firstLockedDeckIndex;
    }

    /// <summary>
    /// Ignored until the transition-in has finished and while any scripted flow holds the swipe
    /// lock.
    /// </summary>
    private void OnPlayButtonClicked()
    {
        if (CanInteract())
        {
            LaunchCurrentDeck(true);
        }
    }

    private void OnNotEnoughCoins(LevelCardProgression deck)
    {
        StartCoroutine(NotEnoughCoinsFlow(deck));
    }

    /// <summary>
    /// After the card's not-enough-coins display, offers one of three things in order of
    /// preference: the bonus coins doinker, a W2E prompt, or the buy coins screen. If an ad is
    /// available but ads are switched off by config and BuyScreen is null, nothing is offered and
    /// the lock is simply released.
    /// </summary>
    private IEnumerator NotEnoughCoinsFlow(LevelCardProgression deck)
    {
        // Important to lock this here so user cannot swipe away (which breaks the flow)
        _swipeList.Locked = true;

        yield return StartCoroutine(deck.ShowNotEnoughCoins());

        // First we check if we'd like to show a bonus coins offer first
        var appointment = PlayerSingleton.Get<Appointments>()
                .GetAppointmentByKey(BonusCoinsAppointmentKey);
        if (appointment != null && appointment.TimeRemaining == TimeSpan.Zero && BonusCoinsDoinker != null)
        {
            // Turning the object off and then on restarts it even when it is already active, so
            // its enable logic runs again.
            BonusCoinsDoinker.SetActive(false);
            BonusCoinsDoinker.SetActive(true);
            yield return StartCoroutine(deck.ShowPlayButton());
        }
        else
        {
            // see if there is any valid W2E available. If there is then offer that instead
            var canShowAd = PlayerSingleton.Get<RuntimeConfiguration>().GetBoolValue("ShowIncentivizedAds", true);
            string availableNetwork;
            // Availability and the network are counted for stats before the config flag is
            // checked, so they are recorded even when ads won't be shown.
            var adAvailable = IncentivizedAdManager.Instance.IsAdAvailable(deck.W2ELocation, out availableNetwork);
            
            Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, deck.W2ELocation, adAvailable ? "available" : "unavailable", availableNetwork);
            DralaNia.Count(adAvailable ? "w2e_shown" : "w2e_unavailable", DralaNia.StandardCardSelectFields);
            SwrveManager.Count(adAvailable ? "w2e_shown" : "w2e_unavailable");

            if (adAvailable && canShowAd)
            {
                yield return StartCoroutine(deck.ShowW2EPrompt());
            }

            // else if we don't see a valid W2E option available then use last ditch
            // effort of buy coins screen
            else if (BuyScreen != null)
            {
                // ButtonImpression action buy_coins_screen + source auto + where play_ante,
                Stats.Count(CommonTaxonomy.UI_ACTIONS, "buy_coins_screen", "open", "auto", "play_ante");
                BuyScreen.Show(false);

                // now after the user has purchased coins (or cancelled) we need to 
                // bring back the play button container
                yield return StartCoroutine(deck.ShowPlayButton());
            }
        }

        _swipeList.Locked = false;
    }

    /// <summary>
    /// A W2E reward launches the deck with ads disallowed for the game start.
    /// </summary>
    private void OnW2EEarned(LevelCardProgression deck)
    {
        LaunchCurrentDeck(false);
    }

    private void OnCoinPurchaseMade(LevelCardProgression deck)
    {
        StartCoroutine(CoinPurchaseMadeFlow(deck));
    }

    private IEnumerator CoinPurchaseMadeFlow(LevelCardProgression deck)
    {
        // after the user has seen buy coins screen (or earned an incentivized ad) 
        // then we need to hide the w2e prompt and bring back the play button container
        yield return StartCoroutine(deck.HideW2EPrompt());
        yield return StartCoroutine(deck.ShowPlayButton());
    }

    /// <summary>
    /// Unsubscribes first, so a repeated Purchased event writes the purchased state only once.
    /// </summary>
    private void OnDeckPackPurchased(DeckPackDisplay display)
    {
        display.Purchased -= OnDeckPackPurchased;
        PlayerSingleton.Get<PlayerProgression>().ModifyDeckPackPurchasedState(display.DeckPack.Name, true);
    }

    /// <summary>
    /// The lock is held until the matching finished handler has replaced the pack card.
    /// </summary>
    private void OnDeckPackPurchaseAnimationStarted(DeckPackDisplay display)
    {
        _swipeList.Locked = true;
    }

    /// <summary>
    /// Finds the pack card by reference, then removes it and its offset together so both lists stay
    /// aligned, and spawns the pack's decks into the same slot starting at the old card's x.
    /// </summary>
    private void OnDeckPackPurchaseAnimationFinished(DeckPackDisplay display)
    {
        var itemIndex = 0;
        foreach (var itm in spawnedItems)
        {
            if (itm.Swipable == display) break;
            itemIndex++;
        }
        var spawnX = this._swipeList.Offsets[itemIndex];
        this._swipeList.Offsets.RemoveAt(itemIndex);
        Destroy(this.spawnedItems[itemIndex].GameObject);
        this.spawnedItems.RemoveAt(itemIndex);
        this.SpawnExpandedDeckPack(display.DeckPack, itemIndex, spawnX);
        this._swipeList.Locked = false;
    }

    private void OnDeckPackJumpButtonClicked(DeckPackDisplay display)
    {
        StartCoroutine(MoveTowardsNextLockedDeckPack());
    }

    /// <summary>
    /// The first unpurchased pack's card index is the total deck count of the purchased packs
    /// before it, which matches the layout in SpawnCards. Example: purchased packs of 3 and 4 decks
    /// put the next pack's card at index 7.
    /// </summary>
    private IEnumerator MoveTowardsNextLockedDeckPack()
    {
        var progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();

        var index = 0;
        foreach (var deckPack in progression.DeckPackOrder)
        {
            if (!progression.GetDeckPackPurchasedState(deckPack.Name))
            {
                _swipeList.Locked = true;
                SetCurrentDeck(index, _currentIndex);
                yield return StartCoroutine(MoveTowardsItem(0f));
                _swipeList.Locked = false;
                break;
            }

            index += deckPack.Decks.Length;
        }

        yield break;
    }

    /// <summary>
    /// Inserts one card per deck at the old pack slot. Offsets keep strip-relative x, while the
    /// world x subtracts CurrentOffset to account for how far the strip has been swiped. Example:
    /// slot 2, spacing 10, origin 0 and offset 20 give offset 20 and world x 0, centred on screen.
    /// </summary>
    private void SpawnExpandedDeckPack(DeckPack deckPack, int insertIndex, float spawnX)
    {
        foreach (var deckConfig in deckPack.Decks)
        {
            this._swipeList.Offsets.Insert(insertIndex, spawnX);
            var item = SpawnDeck(deckConfig, spawnX - _swipeList.CurrentOffset, container.transform);
            this.spawnedItems.Insert(insertIndex, item);
            spawnX += DistanceBetweenCards;
            insertIndex++;
        }

        // The pack card's single slot becomes N deck slots, so the cards after them move right by
        // N - 1 spacings, for example 20 for 3 decks at spacing 10.
        var totalShift = DistanceBetweenCards * (deckPack.Decks.Length - 1);

        var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
        var showW2TeaseCard = runtimeConfig.GetBoolValue("AllDeckPacksVisible", true);
        // When only the first unpurchased pack is visible, buying it also reveals the next pack's
        // card right after the new decks, which adds one more spacing to the shift.
        if (!showW2TeaseCard)
        {
            var progression = PlayerSingleton.Get<PlayerProgression>();
            var deckPackIndex = Array.IndexOf(progression.DeckPackOrder, deckPack);
            if (deckPackIndex < progression.DeckPackOrder.Length - 1)
            {
                this._swipeList.Offsets.Add(spawnX);
                this.spawnedItems.Insert(insertIndex,
                    SpawnDeckPack(progression.DeckPackOrder[deckPackIndex + 1],
                        spawnX - _swipeList.CurrentOffset, container.transform));
                totalShift += DistanceBetweenCards;
                insertIndex++;
            }
        }

        // Shifts both the world x and the stored offset of every card past the inserted ones,
        // keeping the positions and Offsets consistent.
        for (var i = insertIndex; i < _swipeList.Offsets.Count; i++)
        {
            var p = spawnedItems[i].GameObject.transform.position;
            p.x += totalShift;
            spawnedItems[i].GameObject.transform.position = p;
            _swipeList.Offsets[i] += totalShift;
        }

        // Card indices have changed, so focus, costs and locked indices are recomputed.
        UpdateFocusStates();
        UpdateAnteCosts();
        UpdateLockedIndices();
    }

    /// <summary>
    /// Stopping every coroutine hands control to the finger at once. This also stops award, coin
    /// and jump flows running on this component, along with any settle in progress.
    /// </summary>
    private void OnTouched(object sender, SwipeList.TouchedEventArgs e)
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The strip moves opposite to the drag delta, and the haptic fires only when the drag crosses
    /// into another card's index.
    /// </summary>
    private void OnMoved(object sender, SwipeList.MovedEventArgs e)
    {
        transform.position -= new Vector3(e.Delta, 0, 0);
        UpdateFocusStates();

        if (e.OldIndex != e.NewIndex)
        {
            HapticsManager.Instance.PlayEffect("card-swipe", 0.25f);
        }
    }

    /// <summary>
    /// Settles on the index the SwipeList chose on release, with a speed taken from the magnitude
    /// of the release velocity.
    /// </summary>
    private void OnReleased(object sender, SwipeList.ReleasedEventArgs e)
    {
        SetCurrentDeck(e.NewIndex, _currentIndex);
        StartCoroutine(MoveTowardsItem(Mathf.Abs(e.Velocity)));
    }

    /// <summary>
    /// Uses SwitchTime when velocity is zero, and otherwise distance divided by velocity; for
    /// example, 10 units at 40 per second takes 0.25 s. Each frame the swipe offset is re-derived
    /// from the eased x, so the SwipeList's index follows the animation and a haptic fires on each
    /// card crossed.
    /// </summary>
    private IEnumerator MoveTowardsItem(float velocity, bool updateColors = true)
    {
        Vector3 startPosition = transform.position;
        Vector3 endPosition = new Vector3(GetXForIndex(_currentIndex), _origin.y, _origin.z);

        // Unity's Vector3 equality is approximate, so a strip already within a tiny distance of
        // the target skips the animation.
        if (startPosition == endPosition)
            yield break; // Nothing to do

        float seconds = 0f;
        float totalTime = SwitchTime;
        if (velocity != 0f)
        {
            // play the swipe sound if not 0 velocity (aka if the user did a swipe)
            if (GetComponent<AudioSource>() != null && SwipeSound != null)
            {
                GetComponent<AudioSource>().clip = SwipeSound;
                GetComponent<AudioSource>().Play();
            }

            totalTime = Vector3.Distance(startPosition, endPosition) / velocity;
        }

        while (seconds < totalTime)
        {
            float t = SwitchEase.Evaluate(seconds / totalTime);
            Vector3 newPosition = Vector3.Lerp(startPosition, endPosition, t);

            int old = _swipeList.CurrentIndex;
            _swipeList.CurrentOffset = _origin.x - newPosition.x;

            if (old != _swipeList.CurrentIndex)
            {
                HapticsManager.Instance.PlayEffect("card-swipe", 0.25f);
            }

            transform.position = newPosition;
            UpdateFocusStates(updateColors);

            yield return 0;
            seconds += Time.deltaTime;
        }

        // The loop usually exits before the curve reaches its end, so this snaps the strip exactly
        // onto the target and syncs the offset.
        transform.position = Vector3.Lerp(startPosition, endPosition, 1f);
        _swipeList.CurrentOffset = _origin.x - transform.position.x;
        UpdateFocusStates(updateColors);
    }

    /// <summary>
    /// Higher indices lie further left, because the strip moves left to bring them to centre; for
    /// example, index 3 with spacing 10 and origin 0 gives -30.
    /// </summary>
    private float GetXForIndex(int index)
    {
        return _origin.x - (index * DistanceBetweenCards);
    }

    private bool CanInteract()
    {
        return _screenHasFocus && !_swipeList.Locked;
    }

    /// <summary>
    /// For each card, t = 1 - distance / spacing, clamped to 0..1. A card with t of at least 0.5
    /// becomes primary and a card with t between 0 and 0.5 becomes secondary. Example: offset 13
    /// and spacing 10 make card 1 primary with 0.7 and card 2 secondary with 0.3. Focus uses a
    /// quarter spacing instead, so card 1's focus amount here is 0.
    /// </summary>
    private void UpdateFocusStates(bool updateColors = true)
    {
        ISwipableCard primarySwipable = null;
        ISwipableCard secondarySwipable = null;
        float deckT = 0.0f;

        for (var i = 0; i < spawnedItems.Count; ++i)
        {
            float diff = Math.Abs((i*DistanceBetweenCards) - _swipeList.CurrentOffset);
            var t = Mathf.Clamp01(1.0f - diff/DistanceBetweenCards);

            if (t >= 0.5f)
            {
                primarySwipable = spawnedItems[i].Swipable;
                deckT = t;
            }
            else if (t > 0.0f)
            {
                secondarySwipable = spawnedItems[i].Swipable;
            }

            t = Mathf.Clamp01(1.0f - diff / (DistanceBetweenCards / 4.0f));
            spawnedItems[i].Swipable.SetFocusAmount(t);
        }

        // At an exact centre no neighbour has t above 0, so both roles fall to the primary card
        // and its colors apply unblended.
        if (secondarySwipable == null && primarySwipable != null)
        {
            secondarySwipable = primarySwipable;
        }

        if (updateColors)
        {
            UpdateColors(primarySwipable, secondarySwipable, deckT);
        }
    }

    /// <summary>
    /// Blends each palette entry from the secondary card's color toward the primary's by deckT.
    /// Colors stay unchanged when no card is within half a spacing of the offset.
    /// </summary>
    private void UpdateColors(ISwipableCard primarySwipable, ISwipableCard secondarySwipable, float deckT)
    {
        if (primarySwipable != null && secondarySwipable != null)
        {
            foreach (var entry in Colorable)
            {
                entry.Item.color = Color.Lerp(secondarySwipable.GetColor(entry.ColorType), primarySwipable.GetColor(entry.ColorType), deckT);
            }
        }
    }

    /// <summary>
    /// Each card receives its current position index, so costs follow the card's place on the
    /// strip.
    /// </summary>
    private void UpdateAnteCosts()
    {
        for (var i = 0; i < spawnedItems.Count; ++i)
        {
            // This loop runs through all cards not just those related to a specific intro container
            spawnedItems[i].Swipable.UpdateCost(i);
        }
    }

    /// <summary>
    /// Cards from the first unpurchased pack onward receive indices counted from 0 at that pack's
    /// card, found by the same deck count as MoveTowardsNextLockedDeckPack. Earlier cards are not
    /// updated.
    /// </summary>
    private void UpdateLockedIndices()
    {
        // Starting index is first locked deck pack
        var progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();

        var index = 0;
        foreach (var deckPack in progression.DeckPackOrder)
        {
            if (!progression.GetDeckPackPurchasedState(deckPack.Name))
            {
                break;
            }

            index += deckPack.Decks.Length;
        }

        for (var i = index; i < spawnedItems.Count; ++i)
        {
            spawnedItems[i].Swipable.UpdateLockedIndex(i - index);
        }
    }

    /// <summary>
    /// Launches only when Launched is assigned and the current deck is unlocked. Clearing focus
    /// blocks further play taps until the next transition-in finishes.
    /// </summary>
    private void LaunchCurrentDeck(bool allowAd)
    {
        if (Launched != null)
        {
            var progression = PlayerSingleton.Get<PlayerProgression>();
            if (progression.GetDeckUnlockedState(progression.currentDeck.deckName))
            {
                progression.StartAdAllowed = allowAd;
                DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.PlayGames, 1);
                _screenHasFocus = false;
                Launched();
            }
        }
    }

    /// <summary>
    /// The index both sets the target of the next MoveTowardsItem and selects the current deck in
    /// PlayerProgression, so callers set it before starting a move.
    /// </summary>
    private void SetCurrentDeck(int index, int oldIndex)
    {
        _currentIndex = index;
        PlayerSingleton.Get<PlayerProgression>().SetCurrentDeckByIndex(index);
    }
}
