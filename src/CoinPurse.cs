using UnityEngine;
using System;
using System.Collections.Generic;
using Math = System.Math;

/// <summary>
/// Stores a quantity of virtual currency for a particular user session. One instance of this class is intended
/// to be used during each session of the game.
/// </summary>
public class CoinPurse : GameSerializableComponent
{
    /// <summary>
    /// Set to true for debugging sessions, to prevent coin quantities from dropping.
    /// </summary>
    public bool infinite = false;

    /// <summary>
    /// The number of coins that are stored in the bank when it is first opened
    /// </summary>
    public int StartingCoins;

    /// <summary>
    /// Key under which this component is serialized.
    /// </summary>
    public override string SerializationKey
    {
        get { return "coins"; }
    }

    /// <summary>
    /// Accessor for quantity of coins in the purse
    /// </summary>
    public int Coins { get; private set; }

    /// <summary>
    /// A view can display arbitrary coin quantities, since views need to represent coin
    /// values with odd increments (singles, or in thousands, or other arbitrary numbers)
    /// </summary>
    public int DisplayCoins { get; private set; }

    // The delegate definitions are nested within the class to prevent namespace crowding.

    /// <summary>
    /// A CoinsUpdatedDelegate is called after the coin count is updated.
    /// </summary>
    /// <param name="newValue">Coin value after the update</param>
    /// <param name="oldValue">Coin value before the update</param>
    public delegate void CoinsUpdatedDelegate(int newValue, int oldValue);

    /// <summary>
    /// A ViewCoinsUpdatedDelegate is called for events in which the coins that are displayed
    /// by classes in the view change.
    /// </summary>
    /// <param name="newValue">The count of coins in the bank after this event</param>
    /// <param name="oldValue">The count of coins in the bank before this event</param>
    public delegate void ViewCoinsUpdatedDelegate(int newValue, int oldValue);

    /// <summary>
    /// Any time that the state of the whole CoinBank changes, it will notify delegates of this event.
    /// The default implementation is a no-op method, to eliminate any null pointers that could result
    /// from the need to constantly check that this delegate is null before calling it.
    /// </summary>
    public CoinsUpdatedDelegate CoinsUpdated { get; set; }

    /// <summary>
    /// Any time that coins change in a way that will be visible to the user, this delegate is notified
    /// of the new status. The default implementation is a no-op method, to eliminate any null pointers,
    /// as per CoinsUpdatedDelegate above.
    /// </summary>
    public ViewCoinsUpdatedDelegate ViewCoinsUpdated { get; set; }

    /// <summary>
    /// Coin values last announced to the delegates.
    /// </summary>
    private int lastModelCoins;
    private int lastViewCoins;

    /// <summary>
    /// Installs no-op default delegates for a fresh CoinPurse instance.
    /// </summary>
    public CoinPurse()
    {
        // These no-op handlers let the Dispatch methods invoke the delegates without a null check.
        CoinsUpdated += (int _, int __) => { };
        ViewCoinsUpdated += (int _, int __) => { };
    }

    /// <summary>
    /// Accessor for coins. The view displays a virtualized
    /// version of the state of the bank that uses different animated the final state
    /// of the data model.
    /// </summary>
    /// <param name="delta">The number of coins to add to this model</param>
    public void ModifyViewCoins(int delta)
    {
        DisplayCoins += delta;
        DispatchViewcoinsUpdated();
    }

    /// <summary>
    /// Converts the in-memory representation of this object into a Dictionary format.
    /// </summary>
    /// <returns>In-memory object represented in JSON-compatible structure</returns>
    public override Dictionary<string, object> Serialize()
    {
        var serialized = new Dictionary<string, object>();
        // Only the model amount is persisted. DisplayCoins and the announced baselines are rebuilt
        // on load.
        serialized["amount"] = Coins;
        return serialized;
    }

    /// <summary>
    /// Converts serialized representation into in-memory data model
    /// </summary>
    /// <param name="serialized">a representation of this object, as produced by Serialize</param>
    public override void Deserialize(Dictionary<string, object> serialized)
    {
        // Fall back to the starting coins if no amount was stored
        if (serialized.ContainsKey("amount"))
            Coins = (int)serialized["amount"];
        else
            Coins = StartingCoins;

        // After loading, the display matches the model and both baselines equal the loaded amount.
        // With 200 loaded, a +50 change reports (250, 200) rather than (250, 0).
        DisplayCoins = Coins;

        lastModelCoins = Coins;
        lastViewCoins = lastModelCoins;
    }

    /// <summary>
    /// Loads coins from save data written by an older version of the game.
    /// </summary>
    /// <param name="serialized">a representation of this object</param>
    /// <param name="version">Version of the save data</param>
    public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
    {
        // version 1.0 stored
        if (version == "1.0")
        {
            // Check that data is expected
            if (SaveData.HasKey("coins"))
            {
                // The value is read from SaveData rather than from the serialized dictionary. The
                // key is deleted after reading, so this migration applies only once.
                Coins = SaveData.GetInt("coins", StartingCoins, version);
                SaveData.DeleteKey("coins");
            }
        }

        // If the version or key does not match, Coins keeps whatever value it already held.
        DisplayCoins = Coins;
        lastModelCoins = Coins;
        lastViewCoins = lastModelCoins;
    }

    /// <summary>
    /// Causes the model CoinBank to be updated. If the view has not
    /// been synchronized, the model CoinBank is now out of synch with the view.
    /// </summary>
    /// <param name="delta">The number of coins to add to this model</param>
    /// <param name="updateView">If false, the view will not be updated</param>
    public void ModifyModelCoins(int delta, bool updateView = false)
    {
        // Only deductions are blocked. Credits still apply in infinite mode, and a zero delta
        // still marks dirty and dispatches.
        if (delta < 0 && infinite)
        {
            Debug.Log("Would have deducted " + Math.Abs(delta) + " coins, but infinite mode is enabled");
            return;
        }
        Coins += delta;
        // The view event fires before CoinsUpdated. If updateView is false, DisplayCoins lags
        // until ModifyViewCoins or SynchronizeModelAndView. For example, with both at 100,
        // ModifyModelCoins(50) leaves DisplayCoins at 100.
        if (updateView)
            ModifyViewCoins(delta);

        MarkDirty();
        DispatchCoinsUpdated();

    }

    /// <summary>
    /// Set the quantity of coins to the value of StartingCoins.
    /// </summary>
    public void ResetCoins()
    {
        // No event is dispatched and DisplayCoins is left unchanged. Call SynchronizeModelAndView
        // to refresh displays.
        Coins = StartingCoins;
        MarkDirty();
        // The baseline moves without an announcement. With StartingCoins 100, a later
        // ModifyModelCoins(20) reports (120, 100) rather than the value from before the reset.
        lastModelCoins = Coins;
    }

    /// <summary>
    /// If the model state is changed, it may be necessary to call this method to bring
    /// the view back into synch.
    /// </summary>
    public void SynchronizeModelAndView()
    {
        // Displays are notified only when the values actually differ.
        if (DisplayCoins != Coins)
        {
            DisplayCoins = Coins;
            DispatchViewcoinsUpdated();
        }
    }

    // -----------------------------------------------------
    //      MonoBehaviour overrides
    // -----------------------------------------------------

    private void Start()
    {
        // Grants announced before this Start runs are not credited to this purse.
        ClientStoreSingleton.Instance.GetComponent<GoodsGranter>().GoodsGranted += OnGoodsGranted;
    }

    // -----------------------------------------------------
    //      Helpers
    // -----------------------------------------------------

    /// <summary>
    /// Notify the coin event delegates and remember the announced values
    /// </summary>
    private void DispatchCoinsUpdated()
    {
        // The old value is the last one announced, not necessarily the previous Coins.
        CoinsUpdated(Coins, lastModelCoins);
        lastModelCoins = Coins;
    }

    private void DispatchViewcoinsUpdated()
    {
        // Same rule as DispatchCoinsUpdated, but for the displayed count.
        ViewCoinsUpdated(DisplayCoins, lastViewCoins);
        lastViewCoins = DisplayCoins;
    }

    /// <summary>
    /// Call-back from GoodsGranter. Updates this coin purse with coins that were
    /// bought in a previous session, outside the game.
    /// </summary>
    /// <param name="grantedGoods">Goods acquired from local stores or remote servers</param>
    private void OnGoodsGranted(List<GrantedGood> grantedGoods)
    {
        // Check for coins in amongst the purchased goods
        foreach (GrantedGood gg in grantedGoods)
        {
            // Goods of any other type are ignored here.
            if (gg.Type == GrantedGood.TYPE_COINS)
            {
                // Each coin good is credited and announced separately. Starting from 10, goods of
                // 100 and 50 report (110, 10) and then (160, 110).
                ModifyModelCoins(gg.Quantity, true);
            }
        }
    }
}
