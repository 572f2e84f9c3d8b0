/*
 * Exercises the coin store and its related rewards through the UI. Tests click named scene objects
 * and read TextMesh texts and the engine log. SoomlaStore.TestPays and TestRestoredItemIds decide
 * whether purchases pay and what a restore returns. Config saved before BootToLobby shapes offers,
 * deck pack prices and the bonus ad rule, and a grants file served by the server feeds restores.
 * These switches, the notification state and the server are static. Dispose therefore resets them
 * all, so each test starts unpaid, with nothing restored or scheduled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Device;
using Soomla.Store;
using UnityEngine;
using Xunit;

/// <summary>Coins and store: buying coins, deck packs, restore and granted goods, bonus and free coins.</summary>
public class StoreTests : WorldTest
{
    public override void Dispose()
    {
        SoomlaStore.TestPays = false;
        SoomlaStore.TestRestoredItemIds.Clear();
        LocalNotifications.OpenedFromKind = null;
        LocalNotifications.CancelAll();
        World.StopServer();
        base.Dispose();
    }

    /// <summary>
    /// Looked up from the singleton object on every access, so it always returns the store of the
    /// world currently booted.
    /// </summary>
    private static ClientStore Store
    {
        get { return ClientStoreSingleton.Instance.GetComponent<ClientStore>(); }
    }

    /// <summary>
    /// Gathers the text of every TextMesh whose object name matches exactly. Tests compare whole
    /// arrays, so the number of matching objects matters as well as their texts.
    /// </summary>
    private static string[] Texts(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.name == name).Select(t => t.text).ToArray();
    }

    [Fact]
    public void ABoughtSlotIsCancelledWhileUnpaidAndPaysTheCoinsWhenPaid()
    {
        // While TestPays is false a purchase ends cancelled. The veil shows, retry gives exactly
        // one cancel dialog, and closing it removes both while the 1000 coins stay.
        BootToLobby(1000);
        Click("BuyCoinsButton", 1);
        Assert.Equal(new[] { "1,000 coins", "5,000 coins", "12,000 coins" }, Texts("CoinSlot(Clone)"));
        Assert.Equal(new[] { "$0.99", "$3.99", "$7.99" }, Texts("Price"));

        Click("BuySlotButton", 1);
        Assert.NotNull(EngineHost.Find("PurchaseVeil"));
        Click("RetryPurchaseButton", 1);
        Assert.Single(EngineHost.AllObjects, g => g.name == "PurchaseCanceledDialog(Clone)");
        Click("ClosePurchaseButton", 1);
        Assert.Null(EngineHost.Find("PurchaseCanceledDialog(Clone)"));
        Assert.Null(EngineHost.Find("PurchaseVeil"));
        Assert.Equal(1000, Get<CoinPurse>().Coins);

        // Once paying, the first slot adds 1000 coins, taking the purse from 1000 to 2000.
        // Displayed coins reach 2000 only after Collect is clicked.
        SoomlaStore.TestPays = true;
        Click("BuySlotButton", 1);
        Assert.Equal(2000, Get<CoinPurse>().Coins);
        Assert.Equal(new[] { "+1,000 coins" }, Texts("CoinAwardDialog(Clone)"));
        Click("CollectCoinsButton", 1);
        Assert.Null(EngineHost.Find("CoinAwardDialog(Clone)"));
        Assert.Equal(2000, Get<CoinPurse>().DisplayCoins);
        // The economy trackers hear of the sale; Adjust counts a first sale once.
        foreach (string sent in new[] { "Adjust stand-in: event adjust-sale_count revenue 0.99 USD", "1000 coins coins_1000 IAP 0.99 x1 USD",
            "Swrve stand-in: iap coins_1000 0.99 USD", "PellaNo stand-in: purchase inapp coins_1000 $0.99 USD" })
        {
            Assert.Contains(EngineHost.Log, l => l.Contains(sent));
        }
        // Counts first-time-sale events across the whole log. A second paid purchase, from 2000 to
        // 3000, must leave that count unchanged.
        Func<int> firstSales = () => EngineHost.Log.Count(l => l.Contains("event adjust-first_time_sale_count"));
        int afterFirst = firstSales();
        Assert.True(afterFirst > 0);
        Click("BuySlotButton", 1);
        Click("CollectCoinsButton", 1);
        Assert.Equal(3000, Get<CoinPurse>().Coins);
        Assert.Equal(afterFirst, firstSales());
        Click("CloseStoreButton", 1);
        Assert.Null(EngineHost.Find("BuyCoinsDialog(Clone)"));
    }

    [Fact]
    public void StoreConfigPicksTheSlotsByBuyerAndSkipsBadOffers()
    {
        // Saved before boot are a promo offer of 3000 coins, an offer with no coins field and an
        // unparsable entry. The first-time-buyer list names the coinless offer, the promo and a
        // slot with prefab none, so only the promo slot shows.
        SaveConfig("CoinOffers.promo", "{\"title\":\"Promo\",\"cost\":1.99,\"sku-gp\":\"coins_promo\",\"coins\":3000,\"stats-identifier\":\"promo\"}",
            "CoinOffers.nocoins", "{\"title\":\"No coins\",\"cost\":0.99,\"sku-gp\":\"coins_nocoins\",\"stats-identifier\":\"nocoins\"}",
            "CoinOffers.broken", "{oops",
            "StoreConfig", "{\"first-time-buyer\":[{\"offer-id\":\"nocoins\"},{\"offer-id\":\"promo\"},{\"prefab\":\"none\"}],\"default\":[{\"offer-id\":\"coins-large\"}]}");
        BootToLobby(1000);
        // Offers without coins or with unparsable JSON are dropped at load and cannot be found by
        // id.
        Assert.Null(Store.Assets.GetOfferById("nocoins"));
        Assert.Null(Store.Assets.GetOfferById("broken"));

        Click("BuyCoinsButton", 1);
        Assert.Equal(new[] { "3,000 coins" }, Texts("CoinSlot(Clone)"));
        SoomlaStore.TestPays = true;
        Click("BuySlotButton", 1);
        // Paying for the promo takes 1000 to 4000, yet the log records buy:coins-medium rather
        // than the offer's own stats id.
        Assert.Equal(4000, Get<CoinPurse>().Coins);
        Assert.Contains(EngineHost.Log, l => l.Contains("buy:coins-medium"));
        Click("CollectCoinsButton", 1);
        Click("CloseStoreButton", 1);

        // Once the player has paid, the default slots show; slots the list does not reach keep their own offers.
        Click("BuyCoinsButton", 1);
        // The first slot takes coins-large at 12,000 coins, and the other two show 5,000 and
        // 12,000.
        Assert.Equal(new[] { "12,000 coins", "5,000 coins", "12,000 coins" }, Texts("CoinSlot(Clone)"));
    }

    [Fact]
    public void FailedPurchasesAnswerWithTheirErrorCodes()
    {
        BootToLobby(1000);
        var responses = new List<PaymentResponse>();
        // Every OnPurchase response is recorded in order. The four failures below must therefore
        // arrive as exactly four responses, with their codes in this sequence.
        Store.OnPurchase += responses.Add;
        PurchasableVirtualItem small = Store.Assets.GetItemByItemId("coins_1000");

        // An unpaid real item answers with a cancel, and an unknown id with an unexpected error.
        // Each leaves a dialog that is closed before the next attempt.
        Store.PurchaseItem("coins_1000");
        EngineHost.Frame();
        Click("ClosePurchaseButton", 1);
        Store.PurchaseItem("no_such_item");
        EngineHost.Frame();
        Click("ClosePurchaseButton", 1);
        // A receipt whose payload the game never issued, and a refund.
        StoreEvents.OnMarketPurchase(small, "forged", new Dictionary<string, string>());
        StoreEvents.OnMarketRefund(small);

        Assert.Equal(new[] { PaymentErrorCode.MARKET_PURCHASE_CANCELLED, PaymentErrorCode.UNEXPECTED_ERROR, PaymentErrorCode.UNMATCHED_PAYLOAD, PaymentErrorCode.MARKET_REFUND_CODE },
            responses.Select(r => r.errorCode));
        Assert.All(responses, r => Assert.False(r.success));
        // None of the four failures changes the purse from 1000.
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    [Theory]
    [InlineData(null, 6000, 1000, true)]
    [InlineData("2000", 3000, 1000, true)]
    [InlineData("0", 100, 100, true)]
    [InlineData(null, 4000, 4000, false)]
    public void ADeckPackBoughtWithCoinsShowsItsDecksInTheLobby(string packCost, int coins, int coinsAfter, bool bought)
    {
        if (packCost != null)
        {
            SaveConfig("DeckPackCost.Pack2", packCost);
        }
        BootToLobby(coins);
        Assert.Null(Card("Desert"));
        // The Desert card is absent before any purchase. The swipe brings the pack's buy button
        // into reach.
        SwipeLobby(-30);
        Click("BuyDeckPackButton", 1);

        Assert.Equal(coinsAfter, Get<CoinPurse>().Coins);
        Assert.Equal(bought, Get<PlayerProgression>().GetDeckPackPurchasedState("Pack2"));
        // Every deck in World.DeckNames[1] must show as a lobby card only when the pack was
        // bought.
        Assert.Equal(bought, World.DeckNames[1].All(deck => Card(deck) != null));
        // Short of coins, the buy-coins dialog opens.
        Assert.Equal(!bought, EngineHost.Find("BuyCoinsDialog(Clone)") != null);
    }

    [Fact]
    public void ADeckPackBoughtWithCashUsesTheConfiguredOfferAndUnlocksOnlyWhenPaid()
    {
        // DeckPackOfferId points at a consumable offer saved with it, so the cash button shows
        // that offer's $0.99 price.
        SaveConfig("DeckPackOfferId", "deckpack-sale", "Consumables.deckpack-sale", "{\"title\":\"Sale\",\"cost\":0.99,\"sku-gp\":\"deckpack_sale\"}");
        BootToLobby(1000);
        SwipeLobby(-30);
        Assert.Equal(new[] { "buy for $0.99" }, Texts("BuyDeckPackWithCashButton"));

        Click("BuyDeckPackWithCashButton", 1);
        // Unpaid, the cash purchase ends at the purchase dialog, and Pack2 stays locked.
        Click("ClosePurchaseButton", 1);
        Assert.False(Get<PlayerProgression>().GetDeckPackPurchasedState("Pack2"));

        SoomlaStore.TestPays = true;
        Click("BuyDeckPackWithCashButton", 1);
        Assert.Contains(EngineHost.Log, l => l.Contains("purchase of deckpack_sale paid"));
        Assert.NotNull(EngineHost.Find("DeckPackPurchasedDialog(Clone)"));
        Assert.True(Get<PlayerProgression>().GetDeckPackPurchasedState("Pack2"));
        Assert.NotNull(Card("Desert"));
        // Paying with cash leaves the coin purse at 1000.
        Assert.Equal(1000, Get<CoinPurse>().Coins);
    }

    /// <summary>
    /// Writes the grants file under the data directory as one JSON object with a single key holding
    /// the given list. It returns the path for the server to use.
    /// </summary>
    private string WriteGrants(string json)
    {
        string path = Path.Combine(data, "grants.json");
        Directory.CreateDirectory(data);
        File.WriteAllText(path, "{\"00:00:00:00:00:00\":" + json + "}");
        return path;
    }

    /// <summary>Clicks restore and returns the dialog's text after closing it.</summary>
    private static string Restore()
    {
        Click("SettingsButton", 1);
        // Two frames let the restore finish. The veil must be gone before the text is read, and
        // Single fails unless exactly one dialog is open.
        Click("RestorePurchasesButton", 2);
        Assert.Null(EngineHost.Find("RestoreVeil"));
        string text = Texts("RestoreTransactionsDialog(Clone)").Single();
        Click("RestoreOkButton", 1);
        return text;
    }

    [Fact]
    public void RestoreAddsGrantedCoinsAndStarsAndTheRestoredDeckPacks()
    {
        // Two grants plus one restored store item make three restorations. The 750 coins take the
        // purse from 1000 to 1750, completed levels read 3 after the relative star grant, and
        // Pack2 unlocks.
        World.StartServer(null, WriteGrants("[{\"ID\":\"g1\",\"Type\":\"Coins\",\"Quantity\":750},{\"ID\":\"g2\",\"Type\":\"Stars\",\"Subtype\":\"Relative\",\"Quantity\":2}]"));
        SoomlaStore.TestRestoredItemIds.Add("Pack2");
        BootToLobby(1000);

        Assert.Equal("3 purchases restored", Restore());
        Assert.Equal(1750, Get<CoinPurse>().Coins);
        Assert.Equal(3, Get<PlayerProgression>().GetTotalNumCompletedLevels());
        Assert.True(Get<PlayerProgression>().GetDeckPackPurchasedState("Pack2"));
        Assert.NotNull(Card("Desert"));
    }

    [Fact]
    public void GrantsAreRedeemedOnceAndAnUnreachableServerStillEndsTheRestore()
    {
        // The grant counts only on the first restore. With the server stopped, the restore still
        // ends with a dialog reporting zero, and the coins stay at 1750.
        World.StartServer(null, WriteGrants("[{\"ID\":\"g1\",\"Type\":\"Coins\",\"Quantity\":750}]"));
        BootToLobby(1000);
        Assert.Equal("1 purchase restored", Restore());
        Assert.Equal("0 purchases restored", Restore());
        World.StopServer();
        Assert.Equal("0 purchases restored", Restore());
        Assert.Equal(1750, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void TheBonusCoinsTabPaysOnceThenCountsDownAndSchedulesItsNotification()
    {
        // BonusReady shows before the first claim. Two frames after the click, both the coins and
        // the displayed coins rise by World.BonusCoins, and a four-hour countdown replaces the
        // ready marker.
        BootToLobby(1000);
        Assert.NotNull(EngineHost.Find("BonusReady"));
        Click("BonusCoinsTab", 2);
        Assert.Equal(1000 + World.BonusCoins, Get<CoinPurse>().Coins);
        Assert.Equal(1000 + World.BonusCoins, Get<CoinPurse>().DisplayCoins);
        Assert.Null(EngineHost.Find("BonusReady"));
        Assert.Equal(new[] { "next bonus in 4h 00m" }, Texts("BonusCountdown"));

        // A second click during the cooldown pays nothing.
        Click("BonusCoinsTab", 1);
        Assert.Equal(1000 + World.BonusCoins, Get<CoinPurse>().Coins);

        // Pausing schedules the notification. It must fire exactly at the time of the appointment
        // stored under World.BonusCoinsKey.
        EngineHost.Pause(true);
        LocalNotifications.Notification note = LocalNotifications.Scheduled.Single(n => n.Title == "Bonus coins");
        Assert.Equal(Get<Appointments>().GetAppointmentByKey(World.BonusCoinsKey).Time, note.FireTimeUtc);
    }

    [Fact]
    public void ADestroyedBonusCoinsButtonNoLongerSchedulesItsNotification()
    {
        BootToLobby(1000);
        Click("BonusCoinsTab", 2);
        // The bonus object is destroyed before pausing, so the pause schedules no bonus
        // notification.
        UnityEngine.Object.Destroy(EngineHost.Find("BonusCoins"));
        EngineHost.Frame();
        EngineHost.Pause(true);
        Assert.DoesNotContain(LocalNotifications.Scheduled, n => n.Title == "Bonus coins");
    }

    [Fact]
    public void TheBonusComesBackAfterItsCooldownAndAnAdDialogLeftByNoStillPays()
    {
        // With both ad settings at 1, clicking the tab first pays nothing. Declining the ad still
        // pays the bonus and starts a four-hour cooldown, checked to within one minute.
        SaveConfig("BonusCoins.Ad.LookbackCount", "1", "BonusCoins.Ad.RequiredCount", "1");
        BootToLobby(1000);
        Click("BonusCoinsTab", 1);
        Assert.Equal(1000, Get<CoinPurse>().Coins);
        Click("BonusAdNoButton", 2);
        Assert.Equal(1000 + World.BonusCoins, Get<CoinPurse>().Coins);
        Assert.InRange(Get<Appointments>().GetTimeRemaining(World.BonusCoinsKey), TimeSpan.FromHours(4) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(4));

        // The cooldown runs out.
        Get<Appointments>().GetAppointmentByKey(World.BonusCoinsKey).Time = DateTime.UtcNow;
        // Setting the appointment to now ends the cooldown. Two frames later the ready marker is
        // back, and accepting the ad pays a second bonus.
        EngineHost.Run(2);
        Assert.NotNull(EngineHost.Find("BonusReady"));
        Click("BonusCoinsTab", 1);
        Click("BonusAdOkButton", 2);
        Assert.Equal(1000 + 2 * World.BonusCoins, Get<CoinPurse>().Coins);
    }

    [Fact]
    public void FreeCoinsPayOnceWhenTheGameIsOpenedFromTheirNotification()
    {
        // Marks the game as opened from a free-coins notification, so boot pays World.FreeCoins
        // and shows a +500 award.
        LocalNotifications.OpenedFromKind = NotificationType.FreeCoins.ToString();
        BootToLobby(1000);
        Assert.Equal(1000 + World.FreeCoins, Get<CoinPurse>().Coins);
        Assert.Equal(new[] { "+500 coins" }, Texts("CoinAwardDialog(Clone)"));
        // Replaying the lobby's transition-finished message must not pay a second time.
        EngineHost.Find(World.LobbyScene).SendMessage("OnScreenTransitionInFinished");
        Assert.Equal(1000 + World.FreeCoins, Get<CoinPurse>().Coins);

        // Going to the background schedules the next free coins, on a weekend day at 18:00 at least 12 hours on.
        EngineHost.Pause(true);
        LocalNotifications.Notification note = LocalNotifications.Scheduled.Single(n => n.Title == "Collect 500 free coins!");
        // The fire time is converted to local time before the weekday and hour checks.
        DateTime local = note.FireTimeUtc.ToLocalTime();
        Assert.Contains(local.DayOfWeek, new[] { DayOfWeek.Saturday, DayOfWeek.Sunday });
        Assert.Equal(TimeSpan.FromHours(18), local.TimeOfDay);
        Assert.True(local >= DateTime.Now.AddHours(12));
    }
}
