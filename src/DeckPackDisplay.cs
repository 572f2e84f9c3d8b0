/*
 * Drives one deck pack card in a swipable selector: it prices the pack, chooses and labels a buy
 * panel, and turns button clicks into coin, free or store purchases. BindDeckPack must run before
 * the cost, panel or progression handlers are used, since they all read DeckPack. Binding resolves
 * the cash offer once, applies the current purchased state and subscribes to PlayerProgression
 * events, which OnDestroy removes. UpdateLockedIndex picks the panel that the not-enough-coins
 * animation later plays on. Every successful path (coins spent, free claim, store success) ends by
 * raising Purchased.
 */
using UnityEngine;
using System;
using ZenteNix.Localization;

public class DeckPackDisplay : MonoBehaviour, ISwipableCard
{
    /// <summary>
    /// Raised after coins are deducted, after a free pack is claimed, or when the store reports
    /// success; a failed store purchase does not raise it.
    /// </summary>
    public System.Action<DeckPackDisplay> Purchased { get; set; }
    /// <summary>
    /// Raised together with PurchasedAnimationFinished by SetVisualState, one straight after the
    /// other, with nothing played in between.
    /// </summary>
    public System.Action<DeckPackDisplay> PurchasedAnimationStarted { get; set; }
    public System.Action<DeckPackDisplay> PurchasedAnimationFinished { get; set; }
    public System.Action<DeckPackDisplay> JumpButtonClicked { get; set; }

    public DeckPack DeckPack { get; private set; }
    public BuyCoinsDialogController BuyScreen { get; private set; }

    public string AndroidDeckPackUnlockItemId;
    public string AmazonDeckPackUnlockItemId;
    public DeckPackDisplay.ButtonPanel DefaultPanel; 
    public DeckPackDisplay.ButtonPanel IosPanel; 
    public float SlideYOffset = -3f;
    public AnimationClip NotEnoughCoinsAnim;
    public Transform SlideAnimationRoot;
    public GameObject PaymentVeil;
    public GameObject JumpButtonContainer;
    public Button JumpButton;
    public TextLocalizer SellText;
    public string DefaultSellTextKey;
    public string[] SellTextKeys;
    public string FreeTextKey;
    public string DeckPackCashOfferId = "deckpackunlock-default";
    public GameObject FTUEDoinker;
    public Dialog FTUEDialogPrefab;

    public bool Unlocked { get { return true; } }  // Deck packs are always unlocked
    /// <summary>
    /// Deck packs never report completion, and MainButton is always null, so callers get no main
    /// button from this card.
    /// </summary>
    public bool Completed { get { return false; } }
    public Button MainButton { get { return null; } }

    /// <summary>
    /// Assigned only by UpdateLockedIndex; OnNotEnoughCoins plays its animation on this panel.
    /// </summary>
    private ButtonPanel activePanel;
    /// <summary>
    /// Resting local y of SlideAnimationRoot, captured in Awake and used as the end point of the
    /// focus slide.
    /// </summary>
    private float initialSlideYOffset;
    /// <summary>
    /// Set by OnNumCompletedLevelsUpdated and cleared when ShowPendingAwards runs.
    /// </summary>
    private bool pendingUpsell;
    /// <summary>
    /// Resolved once in BindDeckPack; when null, UpdateLockedIndex falls back to IosPanel and the
    /// cash price label is left alone.
    /// </summary>
    private ConsumableOffer deckPackCashOffer;

    /// <summary>
    /// Tries three sources in order. A per-pack runtime value wins unless it reads -1, the sentinel
    /// for missing. Otherwise a pack whose CoinsCost is 0 stays free whatever the config says, and
    /// any other pack reads CoinsCostRuntimeKey with CoinsCost as the default. Example: no per-pack
    /// key, CoinsCost 500, runtime key unset gives 500; a configured per-pack value of 250 gives
    /// 250.
    /// </summary>
    public int GetCoinCost()
    {
        RuntimeConfiguration config = PlayerSingleton.Get<RuntimeConfiguration>();
        int cost = config.GetIntValue("DeckPackCost." + this.DeckPack.Name, -1);
        return cost != -1 ? cost : (this.DeckPack.CoinsCost == 0 ? 0 : config.GetIntValue(this.DeckPack.CoinsCostRuntimeKey, this.DeckPack.CoinsCost));
    }
    
    /// <summary>
    /// Lookup order is per-pack offer id, then global offer id, then DeckPackCashOfferId. An id
    /// that is configured but not found in the store assets falls through to the next tier instead
    /// of failing.
    /// </summary>
    public ConsumableOffer GetDeckPackUnlockOffer()
    {
        RuntimeConfiguration config = PlayerSingleton.Get<RuntimeConfiguration>();
        ClientStore store = ClientStoreSingleton.Instance.GetComponent<ClientStore>();
        // Look for a deck pack-specific offer first.
        string offerId = config.GetValue("DeckPackOfferId." + this.DeckPack.Name, null);
        if (!string.IsNullOrEmpty(offerId)) {
            ConsumableOffer offer = store.Assets.GetConsumableById(offerId);
            if (offer != null) {
                return offer;
            }
        }

        // Look for a global offer second.
        offerId = config.GetValue("DeckPackOfferId", null);
        if (!string.IsNullOrEmpty(offerId)) {
            ConsumableOffer offer = store.Assets.GetConsumableById(offerId);
            if (offer != null) {
                return offer;
            }
        }
        
        // Fall back to hardcoded cash offer otherwise.
        return store.Assets.GetConsumableById(this.DeckPackCashOfferId);
    }

    // Called when assigned to a CardSelector
    public void BindDeckPack(DeckPack deckPack, GameObject deckPackArt, BuyCoinsDialogController buyScreen)
    {
        this.DeckPack = deckPack;
        this.BuyScreen = buyScreen;
        // Cached here, so the offer chosen at bind time is the one priced and purchased later.
        deckPackCashOffer = GetDeckPackUnlockOffer();

        PlayerProgression player = PlayerSingleton.Get<PlayerProgression>();

        // Force the state immediately
        SetVisualState(player.GetDeckPackPurchasedState(deckPack.Name));

        // Watch for future state updates. These should be dialogs letting the player know they unlocked something new
        player.DeckPackPurchasedStateUpdated += OnDeckPackPurchasedStateUpdated;
        player.NumCompletedLevelsUpdated += OnNumCompletedLevelsUpdated;
    }

    /// <summary>
    /// Buttons are hooked here, before any binding, so their handlers rely on BindDeckPack having
    /// run by the time a click arrives.
    /// </summary>
    void Awake()
    {
        if (SlideAnimationRoot != null)
        {
            initialSlideYOffset = SlideAnimationRoot.localPosition.y;
        }
        if (DefaultPanel.BuyWCoinsButton != null)
        {
            DefaultPanel.BuyWCoinsButton.ButtonClicked += OnBuyWCoinsButtonClicked;
        }
        if (DefaultPanel.BuyWCashButton != null)
        {
            DefaultPanel.BuyWCashButton.ButtonClicked += OnBuyWCashButtonClicked;
        }
        // When both fields point at the same panel object, its buttons are already hooked above;
        // skipping here keeps each click from firing its handler twice.
        if (IosPanel.PanelObject != DefaultPanel.PanelObject)
        {
            if (IosPanel.BuyWCoinsButton != null)
            {
                IosPanel.BuyWCoinsButton.ButtonClicked += OnBuyWCoinsButtonClicked;
            }
            if (IosPanel.BuyWCashButton != null)
            {
                IosPanel.BuyWCashButton.ButtonClicked += OnBuyWCashButtonClicked;
            }
        }
        if (JumpButton != null)
        {
            JumpButton.ButtonClicked += OnJumpButtonClicked;
        }
    }
    
	void OnDestroy()
	{
        // The singleton can already be gone during teardown, so both lookups are checked before
        // unsubscribing.
        if (PlayerSingleton.Instance != null)
        {
            PlayerProgression progression = PlayerSingleton.Get<PlayerProgression>();
            if (progression != null)
            {
                progression.DeckPackPurchasedStateUpdated -= OnDeckPackPurchasedStateUpdated;
                progression.NumCompletedLevelsUpdated -= OnNumCompletedLevelsUpdated;
            }
        }
	}

	private void UpdateActivePanel()
	{
	}

    private void OnDeckPackPurchasedStateUpdated(string deckPackName, bool newValue, bool oldValue)
    {
        // The progression event covers every pack, so updates for other packs are ignored.
        if (deckPackName == this.DeckPack.Name)
        {
            SetVisualState(newValue);
        }
    }

    private void SetVisualState(bool purchased)
    {
        if (purchased)
        {
            if (PurchasedAnimationStarted != null)
            {
                PurchasedAnimationStarted(this);
            }
            if (PurchasedAnimationFinished != null)
            {
                PurchasedAnimationFinished(this);
            }
        }
    }

    /// <summary>
    /// Amount 0 hides the slide root; otherwise y slides from the offset position toward rest.
    /// Example: SlideYOffset -3, resting y 1, amount 0.5 gives Lerp(-2, 1, 0.5) = -0.5. X is pinned
    /// to 0 each call.
    /// </summary>
    public void SetFocusAmount(float amount)
    {
        if (SlideAnimationRoot != null)
        {
            SlideAnimationRoot.gameObject.SetActive(amount > 0);

            float yPos = Mathf.Lerp(SlideYOffset + initialSlideYOffset, initialSlideYOffset, amount);
            GameObjectUtils.SetY(SlideAnimationRoot, yPos, true);
            GameObjectUtils.SetX(SlideAnimationRoot, 0, false);
        }
    }
    
    public Color GetColor(ColorPalette.ColorType colorType)
    {
        return this.DeckPack.ColorPalette.GetColor(colorType);
    }
    
    public bool HasPendingAwards()
    {
        return pendingUpsell;
    }
    
    /// <summary>
    /// Clears the upsell flag, shows FTUEDoinker only for a free pack, and finishes in a single
    /// step.
    /// </summary>
    public System.Collections.IEnumerator ShowPendingAwards(int index)
    {
        pendingUpsell = false;
        if (FTUEDoinker != null && GetCoinCost() == 0) {
            FTUEDoinker.SetActive(true);
        }
        yield break;
    }

    public void UpdateCost(int swipableIndex) {}

    public void UpdateLockedIndex(int lockedIndex)
    {
        // Both panels are hidden first so that at most the chosen one is visible afterwards.
        DefaultPanel.PanelObject.SetActive(false);
        IosPanel.PanelObject.SetActive(false);
 
        int decPackCost = this.GetCoinCost();
        // A free pack or a missing cash offer uses IosPanel; only a priced pack with a cash offer
        // uses DefaultPanel.
        if(decPackCost == 0 || deckPackCashOffer == null)
        {
            this.activePanel = IosPanel;
        }
        else
        {
            this.activePanel = DefaultPanel;
        }

        // Set the panel by what is locked
        if(decPackCost > 0)
        {
            TextFormatter buyWithCoinsCost = this.activePanel.BuyWCoinsButton.GetComponent<TextFormatter>();
            if (buyWithCoinsCost != null)
            {
                buyWithCoinsCost.SetTextByParams(decPackCost);
            }
            else
            {
                this.activePanel.BuyWCoinsButton.GetComponent<TextLocalizer>().SetReplacements(decPackCost);   
            }
        }
        else
        {
            this.activePanel.BuyWCoinsButton.GetComponent<TextLocalizer>().Key = FreeTextKey;
        }

        if(this.deckPackCashOffer != null && this.activePanel.BuyWCashButton != null)
        {
            TextFormatter buyWithCashCost = this.activePanel.BuyWCashButton.GetComponent<TextFormatter>();
            if (buyWithCashCost != null)
            {
                buyWithCashCost.SetTextByParams(this.deckPackCashOffer.Cost);
            }
        }
        
        // The jump button appears for every locked index except 0, while the buy panel appears
        // only at 0.
        if (JumpButtonContainer != null)
        {
            JumpButtonContainer.SetActive(lockedIndex != 0);
        }
        
        this.activePanel.PanelObject.SetActive((lockedIndex == 0));
        if (lockedIndex == 0)
        {
            this.SellText.Key = this.DefaultSellTextKey;
            this.SellText.RefreshText();
        }

        // Locked indexes from 1 upward cycle through SellTextKeys. Example: with 3 keys, index 1
        // uses keys[0] and index 5 uses (5-1)%3 = keys[1]. Negative indexes change no sell text.
        if(this.SellText != null && this.SellTextKeys.Length > 0 && lockedIndex > 0)
        {
            this.SellText.Key = this.SellTextKeys[(lockedIndex-1) % this.SellTextKeys.Length];
            this.SellText.RefreshText();
        }
    }

    private void OnBuyWCoinsButtonClicked()
    {
        int cost = this.GetCoinCost();
        // Costs above zero go through the coin check; zero or below takes the free-claim path.
        if (cost > 0)
        {
            Stats.Count("buy", "deck_pack_with_coins_click");
            if (PlayerSingleton.Get<CoinPurse>().Coins >= cost)
            {
                // Analytics are recorded before the coins are deducted, using the rounds played
                // this session as the round id.
                int roundNumber = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
                Stats.Count(cost, CommonTaxonomy.ECONOMY,CommonTaxonomy.COINS_OUT, "deck_purchase");
                DralaNia.Count("currency_spend", 
                    roundNumber.ToString(),
                    "coins", cost.ToString(), DralaNia.StandardCardSelectFields
                        .AddInl("round_id", roundNumber)
                        .AddInl("currency_name", "coins")
                        .AddInl("quantity", cost)
                        .AddInl("entitlement_name", "new_deck"));
                // Purchasing with coins
                PlayerSingleton.Get<CoinPurse>().ModifyModelCoins(-1 * cost, true);

                if (this.Purchased != null)
                {
                    this.Purchased(this);
                }
            }
            else
            {
                // No coins are deducted on this path and Purchased is not raised.
                StartCoroutine(OnNotEnoughCoins());
            }
        }
        else
        {
            // Purchasing for free - friendly dialog to let them know you shouldn't do this again
            if (FTUEDoinker != null)
            {
                FTUEDoinker.SetActive(false);
            }
            if (FTUEDialogPrefab != null)
            {
                Dialog dialog = GameObjectUtils.InstantiateChild<Dialog>(FTUEDialogPrefab);
                // The dialog destroys its own object once it is hidden.
                dialog.DialogHidden += ()=>Destroy(dialog.gameObject);
            }
            
            Stats.Count("buy", "free_deck_pack_click");
            
            if (this.Purchased != null)
            {
                this.Purchased(this);
            }
        }

    }

    private System.Collections.IEnumerator OnNotEnoughCoins()
    {
        // With no Animation component or no clip, nothing happens, and the buy screen is not
        // opened either.
        if(this.activePanel.PanelObject.GetComponent<Animation>() != null && this.NotEnoughCoinsAnim != null)
        {
            this.activePanel.PanelObject.GetComponent<Animation>().Play(this.NotEnoughCoinsAnim.name);
            yield return StartCoroutine(CustomYields.WaitForAnimation(this.activePanel.PanelObject.GetComponent<Animation>(), this.NotEnoughCoinsAnim.name));

            // Pop the buy screen
            if (this.activePanel.ShowBuyScreen && this.BuyScreen != null)
            {
                Stats.Count(CommonTaxonomy.UI_ACTIONS, "buy_coins_screen", "open", "auto", "deck_pack");
                this.BuyScreen.Show(false);
            }
        }
    }

    private void OnBuyWCashButtonClicked()
    {
        Stats.Count("buy", "deck_pack_with_cash_click");
        
        // The veil stays up until OnPurchase runs and hides it again.
        if(this.PaymentVeil != null)
        {
            this.PaymentVeil.SetActive(true);
        }
        ClientStore store = ClientStoreSingleton.Instance.GetComponent<ClientStore>();
        // Subscribed before PurchaseItem so the response is caught; OnPurchase removes the handler
        // itself.
        store.OnPurchase += this.OnPurchase;
        store.PurchaseItem(deckPackCashOffer.ItemId);
    }

    private void OnPurchase(PaymentResponse response)
    {
        ClientStore store = ClientStoreSingleton.Instance.GetComponent<ClientStore>();
        store.OnPurchase -= this.OnPurchase;
        if(response.success && this.Purchased != null)
        {
            this.Purchased(this);
        }

        // The veil is hidden whether the purchase succeeded or failed.
        if(this.PaymentVeil != null)
        {
            this.PaymentVeil.SetActive(false);
        }
    }

    private void OnJumpButtonClicked()
    {
        if (this.JumpButtonClicked != null)
        {
            this.JumpButtonClicked(this);
        }
    }

    private void OnNumCompletedLevelsUpdated(string deckName, int newValue, int oldValue)
    {
        PlayerProgression player = PlayerSingleton.Get<PlayerProgression>();
        int deckPackIndex = Array.IndexOf(player.DeckPackOrder, this.DeckPack);
        // Index 0, the first pack, has no previous pack, and -1 means this pack is not in
        // DeckPackOrder; both cases skip the check.
        if (deckPackIndex > 0)
        {
            DeckConfigVO lastDeck = player.DeckPackOrder[deckPackIndex - 1].Decks[player.DeckPackOrder[deckPackIndex - 1].Decks.Length - 1];
            // The upsell is flagged when the previous pack's last deck reaches its first level
            // tier. Any other update on that deck clears the flag again; other decks leave it.
            if (deckName == lastDeck.deckName)
            {
                // Example: levelTiers[0] is 5; an update to 5 sets the flag and a later update to
                // 6 clears it.
                pendingUpsell = newValue == lastDeck.levelTiers[0];
            }
        }
    }

    /// <summary>
    /// Inspector grouping of one buy panel; ShowBuyScreen controls whether the coin store opens
    /// after a not-enough-coins animation.
    /// </summary>
    [Serializable]
    public class ButtonPanel
    {
        public GameObject PanelObject;
        public Button BuyWCoinsButton;
        public Button BuyWCashButton;
        public bool ShowBuyScreen;
    }
}
