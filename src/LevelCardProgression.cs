/*
 * Shows one deck card in a swipable list: the deck's completed levels appear as gems grouped into
 * tiers, along with a locked or unlocked state and the play, W2E and buy-coins buttons. BindDeck
 * must run first, because it loads DeckData, reads the counts from PlayerProgression and
 * subscribes to its events. Those events mostly store pending values. ShowPendingAwards later
 * animates the gap between the shown and pending state: one gem at a time, merging each full tier
 * into its tier gem and revealing the next tier's empty slots. UpdateVisualStateImmediately skips
 * the animation and jumps to the pending state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenteNix.Unity.Animation;

public class LevelCardProgression : MonoBehaviour, ISwipableCard
{
    /// <summary>
    /// Assigned in BindDeck. Its levelTiers array holds the number of levels in each tier, and most
    /// methods index it, so nothing else here works before BindDeck.
    /// </summary>
    public DeckConfigVO DeckData { get; private set; }
    
    /// <summary>
    /// Indexed like levelTiers, with one container of gem slots per tier; only the current tier's
    /// container is active. TierGems[i] is the larger gem that lights once tier i is full.
    /// </summary>
    public GemDisplayContainer[] GemTierContainers;
    public GemDisplay[] TierGems;
    
    /// <summary>
    /// During a merge each small gem flies into its tier gem over GemMergeDuration seconds. Each
    /// gem starts GemMergeSeparation seconds after the previous one, and GemMergeInterpolation
    /// reshapes the 0..1 progress.
    /// </summary>
    public float GemMergeDuration;
    public float GemMergeSeparation;
    public AnimationCurve GemMergeInterpolation;
    
    /// <summary>
    /// Added to the start delay of each successive slot when a new tier's slots are revealed.
    /// </summary>
    public float GemSlotRevealSeparation;
    
    public AnimationClip OutOfCoinsAnimation;
    public AnimationClip ShowPlayButtonAnimation;
    public AnimationClip ShowW2EPromptAnimation;
    public AnimationClip HideW2EPromptAnimation;
    public AnimationClip ResetAnimation;
    
    /// <summary>
    /// Local Y of SlideAnimationRoot at zero focus; at full focus it sits at 0.
    /// </summary>
    public float SlideYOffset = -3.0f;
    
	public TextFormatter CostText;

	public GameObject LockedState;
    public Button PlayButton;
    public GameObject SlideAnimationRoot;
    
    public Button W2EButton;
    public string W2ELocation;
    
    public Button BuyDialogButton;
	public AnteConfigVO AnteConfig { get; private set; }
    public BuyCoinsDialogController BuyDialog { get; private set; }
    
    public DeckBacking Backing { get; private set; }

    public SFXList Sfx;
    public string UnlockSfxName;
    
    /// <summary>
    /// unlocked and currentCompletedCount describe what is on screen; the pending fields hold the
    /// latest values from PlayerProgression still waiting to be shown.
    /// </summary>
    private bool unlocked;
    public bool Unlocked { get { return unlocked; } }
	private bool pendingUnlocked;
    
	private int currentCompletedCount;
    private int pendingCompletedCount;
	/// <summary>
	/// Set by UpdateCost and charged as the ante when the play button is pressed with ante enabled.
	/// </summary>
	private int currentCost;
    
    public Button MainButton { get { return PlayButton; } }
    public bool Playable { get { return Unlocked; } }
    public System.Action PlayClicked { get; set; }
    public System.Action<LevelCardProgression> NotEnoughCoins { get; set; }
    public System.Action<LevelCardProgression> W2EEarned { get; set; }
    public System.Action<LevelCardProgression> PurchaseMade { get; set; }
    
    /// <summary>
    /// Only PlayClicked and NotEnoughCoins get a no-op handler here, so those two can be invoked
    /// with no subscriber attached.
    /// </summary>
    public LevelCardProgression()
    {
        PlayClicked += () => {};
        NotEnoughCoins += _ => {};
    }
    
    /// <summary>
    /// Sets the shown count and redraws the gems. Example with levelTiers {3,5,8}: value 5 gives
    /// tier 1 with 5-3=2 of its 5 slots lit, TierGems[0] on and TierGems[1] off. Value 16 (deck
    /// finished) falls past every tier, so the last index 2 is used with 16-8=8 slots lit, and
    /// TierGems[2] turns on too.
    /// </summary>
    public void SetCompletedCount(int value)
    {
        currentCompletedCount = value;
        
    	int gemTierIndex = GetCurrentTierIndex(value, false);
        // Subtracts the levels of all earlier tiers, leaving the count inside the current tier.
        int rewardableCompletedCount = value - System.Linq.Enumerable.Sum(System.Linq.Enumerable.Take(DeckData.levelTiers, gemTierIndex));
        
        for(int i = 0; i < GemTierContainers.Length; ++i)
        {
            // Every container is given its full slot count, but only the current tier's container
            // stays active.
            GemTierContainers[i].SetDisplayedCount(DeckData.levelTiers[i]);
            GemTierContainers[i].gameObject.SetActive(i == gemTierIndex);
            // A tier gem is lit for each earlier tier. It is lit for the current tier only when
            // that tier is full, which can only happen on the last tier, since a full earlier tier
            // moves the index on.
            TierGems[i].Enabled = (i < gemTierIndex || (i == gemTierIndex && rewardableCompletedCount == DeckData.levelTiers[gemTierIndex]));
    	}
        GemTierContainers[gemTierIndex].SetDisplayedCount(DeckData.levelTiers[gemTierIndex]);
        GemTierContainers[gemTierIndex].SetEnabledCount(rewardableCompletedCount);
	}
    
    /// <summary>
    /// Used after bulk changes and as the UnlockStateForceChanged handler. After it runs, current
    /// equals pending, so HasPendingAwards returns false.
    /// </summary>
    public void UpdateVisualStateImmediately()
    {
        SetCompletedCount(pendingCompletedCount);
        unlocked = pendingUnlocked;
        UpdateLockedState(false);
    }
    
    /// <summary>
    /// amount is the card's focus from 0 to 1. With the default offset -3, amount 0.5 puts the
    /// slide root at local Y -1.5 and amount 1 puts it at 0. At 0 the root is hidden and
    /// ResetAnimation plays.
    /// </summary>
    public void SetFocusAmount(float amount)
    {
        PlayButton.gameObject.SetActive(amount > 0f && unlocked);
        SlideAnimationRoot.SetActive(amount > 0f);
        SlideAnimationRoot.transform.localPosition = new Vector3(SlideAnimationRoot.transform.localPosition.x, SlideYOffset * (1.0f - amount), SlideAnimationRoot.transform.localPosition.z);
        
        // X-position shouldn't move, even if the parent card moves. We instead move the cards around so the active card is at the center of the screen.
        SlideAnimationRoot.transform.position = new Vector3(0, SlideAnimationRoot.transform.position.y, SlideAnimationRoot.transform.position.z);
        
        if(amount == 0.0f && GetComponent<Animation>() != null)
	    {
            GetComponent<Animation>().PlayClip(ResetAnimation);
	    }
    }
    
    /// <summary>
    /// The play button and tier gems show only when unlocked, and the locked overlay only when
    /// locked; animate is passed on to the deck backing.
    /// </summary>
    private void UpdateLockedState(bool animate = false)
	{
        if(Backing != null)
        {
            Backing.UpdateLockedState(!unlocked, animate);
        }
        if(PlayButton != null)
        {
            PlayButton.gameObject.SetActive(unlocked);
        }
        foreach(var gem in TierGems)
        {
            gem.gameObject.SetActive(unlocked);
        }
        if(LockedState != null)
        {
            LockedState.SetActive(!unlocked);
        }
	}
    
    /// <summary>
    /// True when either the completed count or the unlock state still differs from its pending
    /// value.
    /// </summary>
    public bool HasPendingAwards() 
    {
		return currentCompletedCount != pendingCompletedCount || unlocked != pendingUnlocked;
	}
    
    /// <summary>
    /// The play button is non-interactive for the whole sequence. Any unlock plays first, then one
    /// gem per loop. Example with levelTiers {3,5}, current 2 and pending 4: gem 2 is the last of
    /// tier 0, so it is awarded, then tier 0 merges, TierGems[0] is awarded and tier 1's slots are
    /// revealed; next, gem 0 of tier 1 is awarded and the loop stops at 4.
    /// </summary>
    public IEnumerator ShowPendingAwards(int deckIndex)
    {
        if(PlayButton != null)
        {
            PlayButton.hasInteractivity = false;
        }
        
        if (pendingUnlocked != unlocked)
        {
            yield return StartCoroutine(ShowUnlockAnimation());
        }
        
        int totalLevels = System.Linq.Enumerable.Sum(DeckData.levelTiers);
        while(currentCompletedCount < Mathf.Min(pendingCompletedCount, totalLevels)) //don't award beyond the deck's end
        {
            int currentTier = GetCurrentTierIndex(currentCompletedCount, false);
            // Index of the next gem within its tier, found the same way as in SetCompletedCount.
            int gemIndex = currentCompletedCount - System.Linq.Enumerable.Sum(System.Linq.Enumerable.Take(DeckData.levelTiers, currentTier));
            
            yield return StartCoroutine(GemTierContainers[currentTier].GemInstances[gemIndex].AnimateAward());
            // The gem just awarded filled its tier.
            if(gemIndex == DeckData.levelTiers[currentTier] - 1)
            {
                // The last tier neither merges nor reveals a following tier; its gems stay visible
                // and only its tier gem animates.
                if(currentTier < DeckData.levelTiers.Length - 1)
                {
                    yield return StartCoroutine(MergeGems(currentTier));
                }
                yield return StartCoroutine(TierGems[currentTier].AnimateAward());
                
                if(currentTier < DeckData.levelTiers.Length - 1)
                {
                    yield return StartCoroutine(RevealTierGems(currentTier + 1));
                }
            }
            // The count advances only after a gem's animations finish, so it tracks the last gem
            // fully shown.
            ++currentCompletedCount;
        }
        
        if(PlayButton != null)
        {
            PlayButton.hasInteractivity = true;
        }
    }
    
    public Color GetColor(ColorPalette.ColorType colorType)
    {
        return DeckData.ColorPalette.GetColor(colorType);
    }

    /// <summary>
    /// Pending values start equal to the stored ones, so a freshly bound card has nothing to
    /// animate. Backing is null if the object has no DeckBacking, and UpdateLockedState then skips
    /// it. The unlock state is read before DeckUnlockedStateUpdated is subscribed.
    /// </summary>
    public void BindDeck(DeckConfigVO deckConfig, GameObject backing, AnteConfigVO anteConfig, BuyCoinsDialogController buyScreen)
	{
        DeckData = deckConfig;
        AnteConfig = anteConfig;
		BuyDialog = buyScreen;
        
        // Find the deck backing given a prefab for a deck
        Backing = backing.GetComponent<DeckBacking>();
        
        PlayerProgression progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
        
		currentCompletedCount = progression.GetNumCompletedLevels(DeckData.deckName);
		pendingCompletedCount = currentCompletedCount;
        
        SetCompletedCount(currentCompletedCount);

        progression.NumCompletedLevelsUpdated += OnNumCompletedLevelsUpdated;
        progression.UnlockStateForceChanged += UpdateVisualStateImmediately;
        
        unlocked = progression.GetDeckUnlockedState(DeckData.deckName);
        pendingUnlocked = unlocked;
        UpdateLockedState(false);
        
        progression.DeckUnlockedStateUpdated += OnDeckUnlockedStateUpdated;
	}

	/// <summary>
	/// The cost comes from AnteConfig for this card's position in the list and from
	/// PlayerProgression's stored completed count, not the count shown on the card; AnteConfig must
	/// already be bound.
	/// </summary>
	public void UpdateCost(int swipableIndex)
	{
	    PlayerProgression progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
	    
	    int completedCount = progression.GetNumCompletedLevels(DeckData.deckName);

		// Update the cost of the deck
		currentCost = AnteConfig.GetCost(swipableIndex, completedCount);
		if (CostText != null)
		{
			CostText.SetTextByParams(currentCost);
		}
	}
    
	public void UpdateLockedIndex(int lockedIndex)
	{

	}
    
    /// <summary>
    /// Plays the clip and finishes once it ends; without an Animation component or a clip the
    /// coroutine ends at once.
    /// </summary>
    public IEnumerator ShowNotEnoughCoins()
    {
        if (GetComponent<Animation>() != null &&
            OutOfCoinsAnimation != null)
        {
            GetComponent<Animation>().PlayClip(OutOfCoinsAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), OutOfCoinsAnimation.name));
        }
    }
    
    /// <summary>
    /// Same pattern as ShowNotEnoughCoins: play the clip, then wait for it by name.
    /// </summary>
    public IEnumerator ShowPlayButton()
    {
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().PlayClip(ShowPlayButtonAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), ShowPlayButtonAnimation.name));
        }
    }
    
    public IEnumerator ShowW2EPrompt()
    {
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().PlayClip(ShowW2EPromptAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), ShowW2EPromptAnimation.name));
        }
    }
    
    public IEnumerator HideW2EPrompt()
    {
        if (GetComponent<Animation>() != null)
        {
            GetComponent<Animation>().PlayClip(HideW2EPromptAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), HideW2EPromptAnimation.name));
        }
    }
    
    void Awake()
    {
        // Trick to work around Unity bug
        GetComponent<Animation>().IsPlaying("Unity animation bug workaround");
    }
    
    void OnEnable()
    {
        // Trick to work around Unity bug
        GetComponent<Animation>().IsPlaying("Unity animation bug workaround");
    }
    
    /// <summary>
    /// Button handlers are attached here and removed in OnDestroy along with the PlayerProgression
    /// handlers added in BindDeck.
    /// </summary>
    void Start()
    {
        if(PlayButton != null)
        {
            PlayButton.ButtonClicked += OnPlayButtonClicked;
        }
        if(W2EButton != null)
        {
            W2EButton.ButtonClicked += OnW2EButtonClicked;
        }
        if(BuyDialogButton != null)
        {
            BuyDialogButton.ButtonClicked += OnBuyDialogButtonClicked;
        }
    }
    
    /// <summary>
    /// The PlayerProgression handlers are removed only while PlayerSingleton.Instance is still
    /// non-null.
    /// </summary>
    void OnDestroy()
    {
        if(PlayerSingleton.Instance != null)
        {
            PlayerSingleton.Instance.GetComponent<PlayerProgression>().UnlockStateForceChanged -= UpdateVisualStateImmediately;
            PlayerSingleton.Instance.GetComponent<PlayerProgression>().NumCompletedLevelsUpdated -= OnNumCompletedLevelsUpdated;
            PlayerSingleton.Instance.GetComponent<PlayerProgression>().DeckUnlockedStateUpdated -= OnDeckUnlockedStateUpdated;
        }
        if(PlayButton != null)
        {
            PlayButton.ButtonClicked -= OnPlayButtonClicked;
        }
        if(W2EButton != null)
        {
            W2EButton.ButtonClicked -= OnW2EButtonClicked;
        }
        if(BuyDialogButton != null)
        {
            BuyDialogButton.ButtonClicked -= OnBuyDialogButtonClicked;
        }
    }

    /// <summary>
    /// The ante is currentCost when AnteConfig is enabled and 0 otherwise, so play is free then.
    /// Example: cost 50 with 40 coins raises NotEnoughCoins; with 60 coins the spend is logged, 50
    /// coins are removed and only then is PlayClicked raised.
    /// </summary>
    private void OnPlayButtonClicked()
    {
        CoinPurse coinPurse = PlayerSingleton.Get<CoinPurse>();

        int ante = 0;
        if (AnteConfig != null && AnteConfig.Enabled)
        {
            ante = currentCost;
        }
        
        if (coinPurse.Coins < ante)
        {
            Stats.Count(CommonTaxonomy.PROGRESSION, "play_click", "not_enough_coins", CommonTaxonomy.CurrentDeckID, CommonTaxonomy.CurrentDeckStar);
            
            NotEnoughCoins(this);
        }
        else
        {
            Stats.Count(CommonTaxonomy.PROGRESSION, "play_click", "round_started", CommonTaxonomy.CurrentDeckID, CommonTaxonomy.CurrentDeckStar);
            
            if (ante > 0)
            {
                // The session's rounds-played count serves as the round id in the spend event.
                int round = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
                
                Stats.Count(ante, CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_OUT, "round_start_ante");
                DralaNia.Count("currency_spend", 
                              round.ToString(), 
                              "coins", 
                              ante.ToString(),
                              DralaNia.StandardLevelFields
                                .AddInl("round_id", round)
                                .AddInl("currency_name", "coins")
                                .AddInl("quantity", ante)
                                .AddInl("entitlement_name", "play")
                             );
                
                // A negative amount takes the ante out of the purse.
                coinPurse.ModifyModelCoins(-1 * ante, true);
            }
            
            PlayClicked();
        }
    }
    
    /// <summary>
    /// Does nothing when no ad is available at W2ELocation. Both handlers are attached for each ad
    /// shown and removed again in OnCompletedRewardVideo.
    /// </summary>
    private void OnW2EButtonClicked()
    {
        string network;
        bool isAvailable = IncentivizedAdManager.Instance.IsAdAvailable(W2ELocation, out network);
        if (isAvailable)
        {
            Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, "clicked", network);
            
            IncentivizedAdManager.Instance.AdClicked += OnClickedRewardVideo;
            IncentivizedAdManager.Instance.AdDisplayed += OnCompletedRewardVideo;
            IncentivizedAdManager.Instance.ShowAd(W2ELocation);
        }
    }
    
    /// <summary>
    /// Logs an ad click only when the event args carry the expected click type.
    /// </summary>
    private void OnClickedRewardVideo(object sender, EventArgs e)
    {
        var args = e as IncentivizedAdManager.AdClickedEventArgs;
        if (args != null)
        {
            DralaNia.Count("ad_click", 
                          args.Network,
                          "reward_ad",
                          "-",
                          DralaNia.StandardLevelFields
                            .AddInl("ad_source", args.Network)
                            .AddInl("ad_type", "reward_ad")
                         );
        }
    }
    
    /// <summary>
    /// Both handlers are detached first, so each shown ad leaves none behind. The result is then
    /// logged, and W2EEarned is raised only on success.
    /// </summary>
    private void OnCompletedRewardVideo(object sender, EventArgs e)
    {
        var mgr = sender as IncentivizedAdManager;
        if (mgr != null)
        {
            mgr.AdClicked -= OnClickedRewardVideo;
            mgr.AdDisplayed -= OnCompletedRewardVideo;
        }

        var args = e as IncentivizedAdManager.AdDisplayedEventArgs;
        if (args != null)
        {
            if (args.Success)
            {
                Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, "success", args.Network);
            }
            else
            {
                Stats.Count(CommonTaxonomy.ADS, CommonTaxonomy.W2E, W2ELocation, "failure", args.Network);
            }
            
            // The cast truncates, so 29.8 seconds is logged as 29.
            var seconds = (int)args.Duration.TotalSeconds;
            DralaNia.Count("ad_display", 
                          args.Network,
                          "reward_ad",
                          seconds.ToString(),
                          DralaNia.StandardLevelFields
                            .AddInl("ad_source", args.Network)
                            .AddInl("ad_type", "reward_ad")
                            .AddInl("length", seconds)
                            .AddInl("reward_type", "free_play")
                            .AddInl("reward_amount", 1)
                         );
            
            if(args.Success)
            {
                W2EEarned(this);
            }
        }
    }
    
    /// <summary>
    /// DialogClosed is subscribed before Show, and the handler detaches itself when the dialog
    /// closes.
    /// </summary>
    private void OnBuyDialogButtonClicked()
	{
        if(BuyDialog != null)
        {
            Stats.Count(CommonTaxonomy.UI_ACTIONS, "buy_coins_screen", "open", "manual", "ante_tap");
            BuyDialog.DialogClosed += OnBuyScreenDialogClosed;
            BuyDialog.Show(false);
        }
	}
	
    private void OnBuyScreenDialogClosed() 
    {
		BuyDialog.DialogClosed -= OnBuyScreenDialogClosed;
		// PurchaseMade is raised only when the dialog reports that a purchase happened.
		if (BuyDialog.DidPurchase) 
        {
            PurchaseMade(this);
		}
	}
    
    /// <summary>
    /// Events for other decks are ignored. An increase is only stored, to be animated later. A
    /// value not above the pending one is shown at once because there is nothing to animate.
    /// Example: with pending 4, new 6 leaves the display as is; new 2 redraws at 2 straight away.
    /// </summary>
    private void OnNumCompletedLevelsUpdated(string deckName, int newValue, int oldValue)
    {
        if(deckName == DeckData.deckName)
        {
            if(pendingCompletedCount >= newValue)
            {
                SetCompletedCount(newValue);
            }
            pendingCompletedCount = newValue;
        }
    }
    
    /// <summary>
    /// Only recorded; ShowPendingAwards animates it or UpdateVisualStateImmediately applies it.
    /// </summary>
    private void OnDeckUnlockedStateUpdated(string deckName, bool newValue, bool oldValue)
    {
        if(deckName == DeckData.deckName)
        {
            pendingUnlocked = newValue;
        }
    }
    
    /// <summary>
    /// unlocked is set before the pause so the locked state switches to the new value when
    /// UpdateLockedState runs. The sound then plays and the backing animates.
    /// </summary>
    private IEnumerator ShowUnlockAnimation()
    {
        unlocked = pendingUnlocked;
        
        yield return new WaitForSeconds(0.5f);

        if (Sfx != null)
        {
            Sfx.PlaySFX(UnlockSfxName);
        }
        
        UpdateLockedState(true);
        
        // Wait for the backing animation if present, otherwise for half a second.
        if (Backing.GetComponent<Animation>() != null)
        {
            yield return StartCoroutine(CustomYields.WaitForAnimation(Backing.GetComponent<Animation>()));
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
    
    /// <summary>
    /// Walks a running sum of tier sizes. With levelTiers {3,5}, count 3 gives 1 with includeLast
    /// false and 0 with true. Counts at or past the total give the last index.
    /// </summary>
    private int GetCurrentTierIndex(int completedCount, bool includeLast)
    {
        int sum = 0;
        for(int i = 0; i < DeckData.levelTiers.Length; ++i)
        {
            sum += DeckData.levelTiers[i];
            if(completedCount < (includeLast ? sum + 1 : sum)) 
            {
                return i;
            }
        }
        
        return DeckData.levelTiers.Length - 1;
    }
    
    /// <summary>
    /// All gems start staggered, but only the last one, which starts latest with the same duration,
    /// is awaited. Example: 3 gems, separation 0.2 and duration 0.5 start at 0, 0.2 and 0.4, ending
    /// at 0.9. The container is then hidden and its gems reactivated, since each merge deactivates
    /// its gem.
    /// </summary>
    private IEnumerator MergeGems(int tier)
    {
        float currentDelay = 0f;
        foreach(var gem in GemTierContainers[tier].GemInstances)
        {
            if (gem == GemTierContainers[tier].GemInstances.Last())
            {
                yield return StartCoroutine(MergeSingleGem(gem.transform, TierGems[tier].transform, currentDelay, GemMergeDuration));
            }
            else
            {
                StartCoroutine(MergeSingleGem(gem.transform, TierGems[tier].transform, currentDelay, GemMergeDuration));
            }
            currentDelay += GemMergeSeparation;
        }
        
        GemTierContainers[tier].gameObject.SetActive(false);
        foreach(var gem in GemTierContainers[tier].GemInstances)
        {
            gem.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// After the delay, the gem's transform is blended toward the destination with its scale
    /// shrinking to (0,0,1). It holds the end pose for one frame, then returns to its start pose
    /// hidden, so the slot can be reused later.
    /// </summary>
    private IEnumerator MergeSingleGem(Transform gem, Transform destination, float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        
        TransformSet startLocation = new TransformSet(gem);
        TransformSet endLocation = new TransformSet(destination);
        endLocation.scale = new Vector3(0, 0, 1);
        
        float startTime = Time.time;
        
        // Time.time is scaled game time, so time scale stretches the merge.
        while(Time.time < startTime + duration)
        {
            float t = GemMergeInterpolation.Evaluate((Time.time - startTime) / duration);
            
            TransformSet.Lerp(startLocation, endLocation, t).ApplyTo(gem);
            yield return 0;
        }
        
        endLocation.ApplyTo(gem);
        yield return 0;
        
        startLocation.ApplyTo(gem);
        gem.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Shows only the target tier's container with zero slots lit, then starts each slot's reveal
    /// with a growing delay and waits for the last.
    /// </summary>
    private IEnumerator RevealTierGems(int tier)
    {
        for(int tierIdx = 0; tierIdx < GemTierContainers.Length; ++tierIdx)
        {
            GemTierContainers[tierIdx].gameObject.SetActive(tierIdx == tier);
        }
        GemTierContainers[tier].SetEnabledCount(0);
        
        float currentDelay = 0.0f;
        foreach(var gem in GemTierContainers[tier].GemInstances)
        {
            if (gem == GemTierContainers[tier].GemInstances.Last())
            {
                yield return StartCoroutine(gem.AnimateSlotReveal(currentDelay));
            }
            else
            {
                StartCoroutine(gem.AnimateSlotReveal(currentDelay));
            }
            
            currentDelay += GemSlotRevealSeparation;
        }
    }
}
