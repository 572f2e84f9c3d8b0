/*
 * Attaches a handler to each store event listed in the constructor, so creating one instance wires
 * all of them. Every handler is empty except the one for store initialization, which fills
 * ClientLocalStoreInfo with the store's currency packs. The class never unsubscribes, so each
 * instance stays registered for as long as the store events exist.
 */
using System.Collections.Generic;
using Soomla.Store;

public class ClientStoreEventHandler
{
    /// <summary>
    /// Every subscription uses +=, so constructing this class twice makes each handler, including
    /// the currency pack copy, run twice for each event.
    /// </summary>
    public ClientStoreEventHandler()
    {
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        StoreEvents.OnMarketRefund += onMarketRefund;
        StoreEvents.OnItemPurchased += onItemPurchased;
        StoreEvents.OnGoodEquipped += onGoodEquipped;
        StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
        StoreEvents.OnGoodUpgrade += onGoodUpgrade;
        StoreEvents.OnBillingSupported += onBillingSupported;
        StoreEvents.OnBillingNotSupported += onBillingNotSupported;
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
        StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
        StoreEvents.OnIabServiceStarted += onIabServiceStarted;
        StoreEvents.OnIabServiceStopped += onIabServiceStopped;
    }

    /**
    Handlers:   
        
        In the next section you will find methods named "onXXXX", where XXXX is the event 
        name of the notification. All these methods are already registered to the appropriate notification.
        Use these methods to implement what needs to be done when each event is emitted.
    */

    /**
    Market Events
    */
    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload,
                                 Dictionary<string, string> extras)
    {
    }

    /// <summary>
    /// Empty: a refund changes no local state here.
    /// </summary>
    public void onMarketRefund(PurchasableVirtualItem pvi)
    {
    }

    /**
    Inventory Events
    */
    public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
    {
    }

    public void onGoodEquipped(EquippableVG good)
    {
    }

    public void onGoodUnequipped(EquippableVG good)
    {
    }

    /// <summary>
    /// Receives the good and its current upgrade but does nothing with them.
    /// </summary>
    public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade)
    {
    }

    /**
        Billing Events
    */
    public void onBillingSupported()
    {
    }

    public void onBillingNotSupported()
    {
    }

    public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
    }

    public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
    {
    }

    /// <summary>
    /// Cancelled purchases, like started ones, are not tracked here.
    /// </summary>
    public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
    }

    /**
    Error Events
    */
    public void onUnexpectedErrorInStore(string message)
    {
    }

    /**
    Balance Events
    */
    public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
    }

    /// <summary>
    /// Balance changes for goods, like currency balance changes, are ignored.
    /// </summary>
    public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
    {
    }

    /**
    Restore Transactions Events
    */
    public void onRestoreTransactionsStarted()
    {
    }

    /// <summary>
    /// The success flag is ignored, so a failed restore has no effect here.
    /// </summary>
    public void onRestoreTransactionsFinished(bool success)
    {
    }

    /**
        Store Controller/Service Events
    */

    public void onSoomlaStoreInitialized()
    {
        // Copies the currency packs only after the store reports that it is ready, so reading
        // ClientLocalStoreInfo.VirtualCurrencyPacks before this event gives null.
        ClientLocalStoreInfo.Init();
    }
    
    /// <summary>
    /// Starting or stopping the IAB service has no effect here.
    /// </summary>
    public void onIabServiceStarted()
    {
    }

    public void onIabServiceStopped()
    {
    }
}
