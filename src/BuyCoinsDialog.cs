/*
 * Builds a coin-store dialog whose slots are filled from a per-slot config list, then sends a
 * slot's purchase click to the shared store and tracks whether any purchase succeeded while the
 * dialog was open. Initialize tears down the slots spawned earlier. For each slot position it then
 * resolves an offer id and a prefab id, taking the config value first and the mapping default
 * otherwise, and builds a slot only when both resolve. A click raises the veil, subscribes
 * PurchaseMade to the store and starts the purchase. PurchaseMade records success, unsubscribes
 * and lowers the veil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuyCoinsDialog : Dialog
{
    /// <summary>
    /// One entry per fixed slot position; its Parent stays hidden unless a slot is built under it,
    /// and its defaults fill in missing config keys.
    /// </summary>
    public BuyCoinsDialog.SlotMapping[] Slots;
    public GameObject veil;
    /// <summary>
    /// Prefab catalogue searched by Id; a prefab id with no matching entry leaves that slot
    /// position hidden.
    /// </summary>
    public BuyCoinsDialog.SlotPrefabMapping[] SlotPrefabs;
    /// <summary>
    /// Slots spawned by the last Initialize call, kept so the next call can unsubscribe and destroy
    /// them.
    /// </summary>
    private List<BuyCoinsDialogSlot> _slotInstances = new List<BuyCoinsDialogSlot>();

    public bool DidPurchase { get; set; }

    public void Initialize(List<object> slotsConfig)
    {
        foreach (BuyCoinsDialogSlot instance in this._slotInstances)
        {
            // Removing the handler before Destroy means a repeated Initialize leaves no old slot
            // still wired to OnPurchaseClicked.
            instance.Purchased -= new EventHandler(this.OnPurchaseClicked);
            UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) instance).gameObject);
        }
        this._slotInstances.Clear();
        for (int index = 0; index < this.Slots.Length; ++index)
        {
            BuyCoinsDialog.SlotMapping mapping = this.Slots[index];
            mapping.Parent.SetActive(false);
            // Config entries are matched by position: with 2 entries and 3 slots, the third slot
            // gets an empty dictionary and so uses only its mapping defaults.
            Dictionary<string, object> slotConfig = slotsConfig.Count > index ? slotsConfig[index] as Dictionary<string, object> : new Dictionary<string, object>();
            string id = slotConfig.ContainsKey("offer-id") ? slotConfig["offer-id"] as string : mapping.DefaultOfferId;
            PaymentOffer offerById = ((Component) ClientStoreSingleton.Instance).GetComponent<ClientStore>().Assets.GetOfferById(id);
            // A slot whose offer id is not found in the store's assets stays hidden.
            if (offerById != null)
            {
                string prefabId = slotConfig.ContainsKey("prefab") ? slotConfig["prefab"] as string : mapping.DefaultPrefabId;
                BuyCoinsDialog.SlotPrefabMapping slotPrefabMapping = ((IEnumerable<BuyCoinsDialog.SlotPrefabMapping>) this.SlotPrefabs).FirstOrDefault<BuyCoinsDialog.SlotPrefabMapping>((Func<BuyCoinsDialog.SlotPrefabMapping, bool>) (x => x.Id == prefabId));
                if (slotPrefabMapping != null)
                {
                    BuyCoinsDialogSlot buyCoinsDialogSlot = GameObjectUtils.InstantiateChild<BuyCoinsDialogSlot>(slotPrefabMapping.Prefab, mapping.Parent);
                    buyCoinsDialogSlot.InitializeWithOffer(offerById, slotConfig);
                    buyCoinsDialogSlot.Purchased += new EventHandler(this.OnPurchaseClicked);
                    this._slotInstances.Add(buyCoinsDialogSlot);
                    // The parent is shown only after a slot is built, so positions that fail
                    // either lookup remain inactive.
                    mapping.Parent.SetActive(true);
                }
            }
        }
    }

    private void Awake()
    {
        // Subscribed in Awake so the handlers are in place before any show that OnEnable may
        // start.
        this.DialogOpened += new Action(this.OnBuyCoinsDialogOpened);
        this.DialogClosed += new Action(this.OnBuyCoinsDialogClosed);
    }

    protected override void OnEnable()
    {
        // The veil is hidden on every enable, before base.OnEnable may start showing the dialog,
        // so a veil left up when the object was deactivated does not cover it.
        this.veil.SetActive(false);
        base.OnEnable();
    }

    private void OnPurchaseClicked(object sender, EventArgs e)
    {
        BuyCoinsDialogSlot buyCoinsDialogSlot = sender as BuyCoinsDialogSlot;
        // Senders that are not slots, or whose offer or config was never set, are ignored.
        if (!((UnityEngine.Object) buyCoinsDialogSlot != (UnityEngine.Object) null) || buyCoinsDialogSlot.Offer == null || buyCoinsDialogSlot.OfferConfig == null)
            return;
        // The slot was built under its mapping's parent.
        BuyCoinsDialog.SlotMapping mapping = this.Slots.First(x => x.Parent == buyCoinsDialogSlot.transform.parent.gameObject);
        // A per-offer "click-stat" value overrides the mapping's default stat name.
        Stats.Count("buy", buyCoinsDialogSlot.OfferConfig.ContainsKey("click-stat") ? buyCoinsDialogSlot.OfferConfig["click-stat"] as string : mapping.DefaultClickStat);
        this.veil.SetActive(true);
        ClientStore component = ((Component) ClientStoreSingleton.Instance).GetComponent<ClientStore>();
        // Subscribed on each click; PurchaseMade removes it again when the store reports back.
        component.OnPurchase += new Action<PaymentResponse>(this.PurchaseMade);
        component.PurchaseItem(buyCoinsDialogSlot.Offer.ItemId);
    }

    private void PurchaseMade(PaymentResponse response)
    {
        // OR-assignment keeps DidPurchase true once any purchase during this opening succeeded; a
        // later failed purchase does not clear it.
        this.DidPurchase |= response.success;
        ((Component) ClientStoreSingleton.Instance).GetComponent<ClientStore>().OnPurchase -= new Action<PaymentResponse>(this.PurchaseMade);
        this.veil.SetActive(false);
    }

    private void OnBuyCoinsDialogOpened()
    {
        DralaNia.Count("store_open", DralaNia.AutoStandardLevelFields.AddInl<string, object>("round_id", (object) PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed));
        // Reset on each opening, so the close handler sees only purchases made during this visit.
        this.DidPurchase = false;
    }

    private void OnBuyCoinsDialogClosed()
    {
        // The exit is counted only when the dialog closes without a successful purchase.
        if (this.DidPurchase)
            return;
        SwrveManager.Count("Store_Exit", null);
    }

    [Serializable]
    public class SlotMapping
    {
        public GameObject Parent;
        public string DefaultOfferId;
        public string DefaultPrefabId;
        public string DefaultClickStat;
    }

    [Serializable]
    public class SlotPrefabMapping
    {
        public string Id;
        public BuyCoinsDialogSlot Prefab;
    }
}
